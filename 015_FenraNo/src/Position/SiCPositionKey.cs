/*
 * Wraps any object as a position key that compares equal by the wrapped object. The class also
 * provides the PositionKey attached property, whose changes are passed to
 * SiCPositionAnchor.PositionKeyChanged together with the old and new key.
 */
using System.Windows;
using FenraNo.ContextFx;

namespace FenraNo.Position
   {
   public class SiCPositionKey : SiIPositionKey
      {
      public SiCPositionKey (object keyObject)
         {
         this.KeyObject = keyObject;
         // Every construction calls EnsureFollowerGroup on the shared context manager.
         var manager = SiCContextManager.Instance;
         manager.EnsureFollowerGroup ();
         }

      public object KeyObject { get; private set; }

      #region SiIPositionKey Members
      /// <summary>
      /// A pattern that is itself a SiCPositionKey is matched through Equals. Any other pattern is
      /// compared with the wrapped object directly, so a key wrapping "A" matches the plain string
      /// "A".
      /// </summary>
      public bool IsMatchTo (object patternKey, bool compareExact)
         {
         if (patternKey is SiCPositionKey)
            return Equals (patternKey);
         return object.Equals (KeyObject, patternKey);
         }
      #endregion

      #region Object Members
      /// <summary>
      /// Uses the wrapped object's hash, or 0 for null. This agrees with Equals, which compares
      /// only KeyObject.
      /// </summary>
      public override int GetHashCode ()
         {
         if (KeyObject != null)
            return KeyObject.GetHashCode ();
         return 0;
         }

      public override bool Equals (object obj)
         {
         if (obj == this)
            return true;
         var other = obj as SiCPositionKey;
         if (other == null)
            return false;
         return object.Equals (this.KeyObject, other.KeyObject);
         }

      public override string ToString ()
         {
         object keyObject = this.KeyObject;
         if (keyObject != null)
            return keyObject.ToString ();
         return base.ToString ();
         }
      #endregion

      #region Attached Properties
      public static readonly DependencyProperty PositionKeyProperty =
          DependencyProperty.RegisterAttached ("PositionKey",
              typeof (SiIPositionKey), typeof (SiCPositionKey),
              new FrameworkPropertyMetadata (null, PositionKeyPropertyChanged));

      public static SiIPositionKey GetPositionKey (DependencyObject obj)
         {
         return (SiIPositionKey)obj.GetValue (PositionKeyProperty);
         }

      public static void SetPositionKey (DependencyObject obj, SiIPositionKey value)
         {
         obj.SetValue (PositionKeyProperty, value);
         }

      static void PositionKeyPropertyChanged (DependencyObject sender, DependencyPropertyChangedEventArgs args)
         {
         SiCPositionAnchor.PositionKeyChanged (sender, (SiIPositionKey)args.OldValue, (SiIPositionKey)args.NewValue);
         }

      /// <summary>
      /// Returns the attached key if one is set, otherwise the object itself when it implements
      /// SiIPositionKey, and null when neither applies.
      /// </summary>
      public static SiIPositionKey FindPositionKey (DependencyObject obj)
         {
         SiIPositionKey positionKey = SiCPositionKey.GetPositionKey (obj);
         if (positionKey == null)
            positionKey = obj as SiIPositionKey;
         return positionKey;
         }
      #endregion
      }
   }
