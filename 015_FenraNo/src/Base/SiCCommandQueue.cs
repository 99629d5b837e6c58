using System;
using System.Collections.Generic;

namespace FenraNo.Base
{
    /// <summary>
    /// Diese Klasse sorgt dafür, dass ausgeführte Actions in eine Queue geschrieben und der Reihe nach abgearbeitet werden.
    /// Bei der Abarbeitung der Queue werden fortlaufend die Actions aus der Queue entfernt (bis die Elemente abgearbeitet sind).
    /// Dieses ist für Actions gedacht, die neue Actions auslösen können. So wird vermieden, dass eine Hierarchie von vorher 
    /// ausgelösten zu bearbeitenden Actions entsteht, welche beim Abarbeiten gegebenenfalls zu unvorhersehbaren Zuständen führen kann.
    /// </summary>
    public class SiCCommandQueue<T>
    {
        private Queue<T> _queue = new Queue<T>();
        private bool _isInProcess = false;

        /// <summary>
        /// Tritt ein, wenn versucht wird eine Action in der Queue auszuführen.
        /// </summary>
        public event EventHandler<SiCHandledEventArgs<T>> ProcessCommand;

        /// <summary>
        /// Behandelt das Add Element Event.
        /// </summary>
        private void OnEnqueue()
        {
            if (_isInProcess)
                return;

            _isInProcess = true;

            try
            {
                while (_queue.Count > 0)
                {
                    OnProcessCommandInternal(_queue.Dequeue());
                }
            }
            finally
            {
                _isInProcess = false;
            }
        }

        /// <summary>
        /// Führt das ProcessCommand Event aus.
        /// </summary>
        /// <param name="command">Element, welches im ProcessCommand Event mit ausgegeben werden soll.</param>
        private void OnProcessCommandInternal(T command)
        {
            OnProcessCommand(new SiCHandledEventArgs<T>(command));
        }

        /// <summary>
        /// Fügt eine Action zur Queue hinzu.
        /// </summary>
        public void Enqueue(T command)
        {
            _queue.Enqueue(command);
            OnEnqueue();
        }

        /// <summary>
        /// Bearbeitet das ProcessCommand Event.
        /// </summary>
        protected virtual void OnProcessCommand(SiCHandledEventArgs<T> args)
        {
            if (ProcessCommand != null)
                ProcessCommand(this, args);
        }
    }
}
