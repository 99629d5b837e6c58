using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FenraNo.Helpers;
using FenraNo.Manager;
using FenraNo.Touch;
using NLog;
using Keyboard = System.Windows.Input.Keyboard;

namespace FenraNo.CustomControls
{
   /// <summary>
   /// Class to inherit/base all new windows from.  This class handles keyboard input
   /// processing, touch input and the closing behaviour on Alt+F4.
   /// </summary>

   public class SiCWindow : Window
   {
      private const int WM_TOUCH = 0x0240;

      public static readonly DependencyProperty ClosesMainWindowOnAltF4Property = DependencyProperty.Register("ClosesMainWindowOnAltF4", typeof(bool), typeof(SiCWindow), new FrameworkPropertyMetadata(false));
      public static readonly DependencyProperty AllowClosingWithAltF4Property = DependencyProperty.Register("AllowClosingWithAltF4", typeof(bool), typeof(SiCWindow), new FrameworkPropertyMetadata(true));
      public static readonly DependencyProperty IsShownProperty = DependencyProperty.Register("IsShown", typeof(bool), typeof(SiCWindow), new FrameworkPropertyMetadata(false, IsShownPropertyChanged));
      public static readonly DependencyProperty HasBeenClosedProperty = DependencyProperty.Register("HasBeenClosed", typeof(bool), typeof(SiCWindow), new FrameworkPropertyMetadata(false));

      /// <summary>
      /// Wenn true wird bei einem verschluckten ALT-F4 das Hauptfenster geschlossen.
      /// </summary>
      [Browsable(true), Category("Evvovik")]
      [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob das Hauptfenster über Alt F4 geschlossen werden darf. Der Default ist false.")]
      public bool ClosesMainWindowOnAltF4
      {
         get => (bool)this.GetValue(ClosesMainWindowOnAltF4Property);
         set => this.SetValue(ClosesMainWindowOnAltF4Property, value);
      }

      /// <summary>
      /// Wenn false wird ein ALT-F4 verschluckt. Das Fenster wird dann nicht geschlossen.
      /// </summary>
      [Browsable(true), Category("Evvovik")]
      [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob das Fenster über Alt F4 geschlossen werden darf. Der Default ist true.")]
      public bool AllowClosingWithAltF4
      {
         get => (bool)this.GetValue(AllowClosingWithAltF4Property);
         set => this.SetValue(AllowClosingWithAltF4Property, value);
      }

      [Browsable(true), Category("Evvovik")]
      [Description("Gibt zurück, ob das Fenster angezeigt wird/wurde.")]
      public bool IsShown
      {
         get => (bool)this.GetValue(IsShownProperty);
         private set => this.SetValue(IsShownProperty, value);
      }

      private static void IsShownPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
         (sender as SiCWindow)?.OnIsShownChanged();
      }

      protected virtual void OnIsShownChanged()
      {
      }

      /// <summary>
      /// Indicates whether the window has already been shown and closed again.
      /// </summary>
      [Browsable(true), Category("Evvovik")]
      [Description("Gibt an, ob das Fenster bereits geöffnet und wieder geschlossen wurde.")]
      public bool HasBeenClosed
      {
         get => (bool)this.GetValue(HasBeenClosedProperty);
         set => this.SetValue(HasBeenClosedProperty, value);
      }

      public SiCWindow()
      {
      }

      /// <summary>
      /// Marks the window as shown once its content has been rendered.
      /// </summary>
      /// <param name="e"></param>
      protected override void OnContentRendered(EventArgs e)
      {
         base.OnContentRendered(e);

         if(!IsShown)
         {
            this.SetCurrentValue(IsShownProperty, true);
         }
      }

      protected override void OnClosing(CancelEventArgs e)
      {
         HasBeenClosed = true;

         base.OnClosing(e);

         if(Keyboard.IsKeyDown(Key.F4) && Keyboard.Modifiers == ModifierKeys.Alt && !AllowClosingWithAltF4)
         {
            e.Cancel = true;
            if (ClosesMainWindowOnAltF4)
            {
               if (Application.Current?.MainWindow != null)
               {
                  Application.Current.MainWindow.Close();
               }
            }
         }
         else
         {
            this.Owner?.Focus();
         }

         if (!e.Cancel)
         {
            if (PresentationSource.FromVisual(this) is HwndSource hs)
            {
               SiCWin32Helper.UnregisterTouch(hs.Handle);
               hs.RemoveHook(WndProc);
            }
         }
         else
         {
            HasBeenClosed = false;
         }
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         base.OnKeyDown(e);

         // if alt is pressed without any of the shortcut indicator trigger keys, we need to
         // disable the default menu behavior to prevent the focus from possibly being set to the main menu
         if (Keyboard.Modifiers == ModifierKeys.Alt && !SiCKeyboardManager.IsAnyKeyPressed(null, SiCKeyboardManager.ShortcutIndicatorTriggerKeys))
         {
            e.Handled = true;
         }
      }

      protected override void OnSourceInitialized(EventArgs e)
      {
         base.OnSourceInitialized(e);
         var source = PresentationSource.FromVisual(this) as HwndSource;

         if(source != null)
         {
            // hook the source so we can call the virtual method
            source.AddHook(WndProc);
            // register this window for the creation of native pen data
            SiCWin32Helper.RegisterTouch(source.Handle);
         }
      }

      private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
      {
         // maybe this message is a touch input message
         if (msg == WM_TOUCH)
         {
            handled = SiCMessageTouchDevice.HandleTouchRaw(wParam, lParam, this);
         }

         return IntPtr.Zero;
      }
   }
}
