/*
 * Implements a toggle button that carries a normal image and a checked image, a progress value, a
 * count and a drag-over flag as dependency properties without change handling. It also refreshes
 * its content text when the culture changes. The constructor hooks Loaded and Unloaded. Loaded
 * subscribes to the static CultureChanged event of SiCLanguageManager, and Unloaded removes that
 * subscription until the button is loaded again. On each culture change the MultiBinding on
 * ContentTextProperty is re-evaluated, if there is one.
 */
using FenraNo.Manager;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Eine Evvovik Toggle Button, der in Ansicht und Funktion einem Image Button ähnelt.
    /// </summary>
    public class SiCImageToggleButton : SiCToggleButton
    {
        #region Fields
        /// <summary>
        /// DependencyProperty für ContentImageSource
        /// </summary>
        public static readonly DependencyProperty ContentImageSourceProperty;

        /// <summary>
        /// DependencyProperty für CheckedContentImageSource 
        /// </summary>
        public static readonly DependencyProperty CheckedContentImageSourceProperty;

        /// <summary>
        /// DependencyProperty für AddOnProgress
        /// </summary>
        public static readonly DependencyProperty AddOnProgressProperty;

        /// <summary>
        /// DependencyProperty für AddOnCount
        /// </summary>
        public static readonly DependencyProperty AddOnCountProperty;

        /// <summary>
        /// DependencyProperty für IsDragOver
        /// </summary>
        public static readonly DependencyProperty IsDragOverProperty; 
        #endregion

        #region Properties
        /// <summary>
        /// Gibt zurück oder setzt eine ImageSource für das angezeigt Bild. 
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt eine ImageSource für das angezeigt Bild.")]
        public ImageSource ContentImageSource
        {
            get { return (ImageSource)this.GetValue(ContentImageSourceProperty); }
            set { this.SetValue(ContentImageSourceProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt eine ImageSource für das angezeigt Bild, wenn der Button getogglet ist. 
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt eine ImageSource für das angezeigt Bild, wenn der Button getogglet ist. ")]
        public ImageSource CheckedContentImageSource
        {
            get { return (ImageSource)this.GetValue(CheckedContentImageSourceProperty); }
            set { this.SetValue(CheckedContentImageSourceProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den Progress für SiEAddOn.Progress und SiEAddOn.ErrorProgress.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt den Progress für SiEAddOn.Progress und SiEAddOn.ErrorProgress.")]
        public double AddOnProgress
        {
            get { return (double)this.GetValue(AddOnProgressProperty); }
            set { this.SetValue(AddOnProgressProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den Zahlenwert für SiEAddOn.Count und SiEAddOn.CountFlat.
        /// </summary> 
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt den Zahlenwert für SiEAddOn.Count und SiEAddOn.CountFlat.")]
        public int AddOnCount
        {
            get { return (int)this.GetValue(AddOnCountProperty); }
            set { this.SetValue(AddOnCountProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt, ob der Button ein DragDropTarget ist
        /// </summary>
        [Browsable(true)]
        [Category(ControlInfoManager.EVVOVIK_CATEGORY_NAME)]
        [Description("Gibt zurück oder setzt, ob der Button ein DragDropTarget ist")]
        public bool IsDragOver
        {
            get { return (bool)GetValue(IsDragOverProperty); }
            set { SetValue(IsDragOverProperty, value); }
        } 
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Standardkonstruktor von SiCImageToggleButton
        /// </summary>
        public SiCImageToggleButton():base()
        {
            // The culture subscription is tied to these lifecycle events rather than made here, so
            // the static event holds a reference to the button only while it is loaded and can no
            // longer keep an unloaded button alive.
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Static-Konstruktor von SiCImageToggleButton
        /// </summary>
        static SiCImageToggleButton()
        {
            #region DependencyProperties

            ContentImageSourceProperty = DependencyProperty.Register("ContentImageSource", typeof(ImageSource), typeof(SiCImageToggleButton));
            CheckedContentImageSourceProperty = DependencyProperty.Register("CheckedContentImageSource", typeof(ImageSource), typeof(SiCImageToggleButton));
            // The cast to double is required because the default must match the registered type
            // exactly; a plain 0 is an int and would make the registration throw.
            AddOnProgressProperty = DependencyProperty.Register("AddOnProgress", typeof(double), typeof(SiCImageToggleButton), new FrameworkPropertyMetadata((double)0));
            AddOnCountProperty = DependencyProperty.Register("AddOnCount", typeof(int), typeof(SiCImageToggleButton), new FrameworkPropertyMetadata(0));
            // Registered without metadata, so the default is false, the default of bool, and
            // nothing in this class sets it.
            IsDragOverProperty = DependencyProperty.Register("IsDragOver", typeof(bool), typeof(SiCImageToggleButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCImageToggleButton), new FrameworkPropertyMetadata((typeof(SiCImageToggleButton))));

            #endregion
        } 
        #endregion

        #region Ereignismethoden
        /// <summary>
        /// Wird nachdem Laden des Elements aufgerufen.
        /// </summary>
        /// <param name="sender">Das Objekt, in dem der Handler angefügt ist</param>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded rather than in the constructor means a button that is created
            // but never shown is never referenced by the static event.
            SiCLanguageManager.CultureChanged += SiCLanguageManager_CultureChanged;
        }

        /// <summary>
        /// Wird aufgerufen, wenn das Element entladen wird.
        /// </summary>
        /// <param name="sender">Das Objekt, in dem der Handler angefügt ist</param>
        /// <param name="e">Beschreibt den EventArgs Properties der derzeitigen Route</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            SiCLanguageManager.CultureChanged -= SiCLanguageManager_CultureChanged;
        }

        /// <summary>
        /// Wird aufgerufen, wenn eine neue Sprache über dem LanguageManager geladen wird.
        /// </summary>
        /// <param name="sender">Das Objekt, in dem der Handler angefügt ist</param>
        /// <param name="e">Beschreibt den CultureChangedEventArgs Objekt des Absenders</param>
        private void SiCLanguageManager_CultureChanged(object sender, CultureChangeEventArgs e)
        {
            // ContentTextProperty comes from SiCToggleButton. This returns an expression only when
            // that property is set through a MultiBinding. A single Binding, a local value or no
            // value returns null, and the text is then left as it is.
            MultiBindingExpression binding = BindingOperations.GetMultiBindingExpression(this, SiCToggleButton.ContentTextProperty);
            if(binding != null)
            {
                // UpdateTarget re-reads every source of the MultiBinding and reruns its converter,
                // so text that depends on the culture is rebuilt even though no source value
                // changed.
                binding.UpdateTarget();
            }
        } 
        #endregion
    }
}
