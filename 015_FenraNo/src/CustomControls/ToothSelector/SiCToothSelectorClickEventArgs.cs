/*
 * Carries one click on the tooth selector: the tooth number, the restoration element id, whether
 * the left button was used, two capability flags and the chosen context menu command name. Every
 * member is a plain settable value with no checks, so a handler reads back exactly what the raiser
 * set.
 */
using System;

namespace FenraNo.CustomControls.ToothSelector
{
    public class SiCToothSelectorClickEventArgs : EventArgs
    {
        private int _toothNumber;
        private string _restorationElementId;
        private bool _isLeftButton;
        private bool _canBiogenRef;
        private bool _canContralateralCopy;

        public int ToothNumber
        {
            get { return _toothNumber; }
            set { _toothNumber = value; }
        }

        public string RestorationElementId
        {
            get { return _restorationElementId; }
            set { _restorationElementId = value; }
        }

        public bool IsLeftButton
        {
            get { return _isLeftButton; }
            set { _isLeftButton = value; }
        }

        public bool CanBiogenRef
        {
            get { return _canBiogenRef; }
            set { _canBiogenRef = value; }
        }

        public bool CanContralateralCopy
        {
            get { return _canContralateralCopy; }
            set { _canContralateralCopy = value; }
        }

        /// <summary>
        /// Unlike the other members it has no explicit backing field, and it stays null until set.
        /// </summary>
        public string ContextMenuCommandName { get; set; }
    }
}
