using System;
using System.ComponentModel;

namespace FenraNo.Animation {
    /// <summary>
    /// Component that represents an opening animation that changes IsOpen between true/false
    /// </summary>
    public interface SiIOpenAnimation {
        /// <summary>
        /// Set to true to open/start, false to close/stop animation
        /// </summary>
        bool ShouldOpen { get; set; }

        /// <summary>
        /// Gets whether the animation is open
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// event when open has changed
        /// </summary>
        event EventHandler IsOpenChanged;
    }

    public interface SiIOpenAnimationSource {
        SiIOpenAnimation GetAnimatableOpen();
    }
}
