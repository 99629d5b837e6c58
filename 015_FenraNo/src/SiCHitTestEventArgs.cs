/*
 * Carries a hit test's parameters and result in an event, plus a Handled flag a receiver can set;
 * the result can be replaced afterwards, but the parameters are fixed by the constructor.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FenraNo
{
    public class SiCHitTestEventArgs : EventArgs
    {
        public HitTestParameters HitTestParameters { get; private set; }

        public HitTestResult HitTestResult { get; set; }

        public bool Handled { get; set; }

        public SiCHitTestEventArgs( HitTestParameters hitTestParameters, HitTestResult hitTestResult )
        {
            this.HitTestParameters = hitTestParameters;
            this.HitTestResult = hitTestResult;
        }
    }
}
