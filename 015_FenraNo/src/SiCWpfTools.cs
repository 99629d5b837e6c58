/*
 * Mixed WPF helpers built on reflection, commands, the dispatcher and the tree searches in
 * SiCVisualTreeTools. Dependency properties are found by their registered name through public
 * static fields. Element names come from TypeDescriptor, with a reflection fallback through
 * GetValueUsingReflection, where DependencyProperty.UnsetValue means the property does not exist.
 * FindName joins a FrameworkElement namescope lookup to a widening visual-tree search, and
 * FindByPathName chains FindName over a dotted path. The other members create or clone elements,
 * test for numeric types and read bounds or data context, and no state is shared between calls.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Collections;
using System.Reflection;

namespace FenraNo
{
    /// <summary>
    /// Tools for WPF controls 
    /// </summary>
    public static class SiCWpfTools
    {
        /// <summary>
        /// Searches a Dependency Property by its property name.
        /// </summary>
        /// <param name="obj">target object, can be a type or an instance</param>
        /// <param name="propertyName">property name to be serached</param>
        /// <returns>DP finally targeted, null-if not found</returns>
        public static DependencyProperty GetProperty( object obj, string propertyName )
        {
            // A Type argument is searched as that type and any other object by its runtime type; a
            // null obj throws NullReferenceException from GetType.
            return GetProperty( obj is Type ? ( Type )obj : obj.GetType(), propertyName );
        }

        /// <summary>
        /// Searches a Dependency Property by its property name.
        /// </summary>
        /// <param name="type">target type</param>
        /// <param name="propertyName">property name to be serached</param>
        /// <returns>DP finally targeted, null-if not found</returns>
        public static DependencyProperty GetProperty( Type type, string propertyName )
        {
            // FlattenHierarchy adds inherited public static fields, so properties declared on base
            // classes are found from a derived type. Only fields typed exactly DependencyProperty
            // are examined, and they are matched on the registered Name, which can differ from the
            // field name; the first match in field order wins.
            FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy );
            foreach ( FieldInfo fInfo in fields )
            {
                if ( fInfo.FieldType == typeof( DependencyProperty ) )
                {
                    DependencyProperty dP = ( DependencyProperty )fInfo.GetValue( null );
                    if ( dP != null && propertyName.Equals( dP.Name, StringComparison.InvariantCulture ) )
                    {
                        return dP;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets name of a given component
        /// </summary>
        /// <param name="obj">given component (any object)</param>
        /// <param name="orTypeName">set true or false wheter full type-name, if there is no name to comp. or false</param>
        /// <returns>name of component or its frendly type-name</returns>
        public static string GetName( object obj, bool orTypeName = true )
        {
            if ( obj == null )
                throw new ArgumentNullException( "obj" );

            // get runtime name or name
            string runtimeName = "Name";
            // The component model is asked for a name first; the reflection path below runs only
            // if it reports none.
            object name = TypeDescriptor.GetComponentName( obj );  // runtime name / the same as with obj.Name prop
            if ( name == null )
            {
                // get name from attribute
                object[] ca = obj.GetType().GetCustomAttributes( typeof( RuntimeNamePropertyAttribute ), true );
                // A RuntimeNamePropertyAttribute on the type, inherited ones included, names the
                // property that holds the name; otherwise the property called Name is tried.
                if ( ca != null && ca.Length != 0 )
                    runtimeName = ( ( RuntimeNamePropertyAttribute )ca[ 0 ] ).Name;

                // This call returns DependencyProperty.UnsetValue when the type has no such
                // property, and the check below treats that like null.
                name = GetValueUsingReflection( obj, runtimeName );  // runtime name with attribute
            }

            if ( name == null || name == DependencyProperty.UnsetValue ) // for much approp. then (!name)
            {
                // With orTypeName false, a missing name is reported as null instead of the type's
                // full name.
                if ( orTypeName == false )
                    return null;
                return obj.GetType().FullName;  // full type-name
            }
            return name.ToString();
        }

        /// <summary>
        /// Can Execute
        /// </summary>
        /// <param name="command">Command object</param>
        /// <param name="parameter">Optional parameter value (dependency property object)</param>
        /// <param name="target">Target IInputElement</param>
        /// <returns>True or False</returns>
        internal static bool CanExecuteCommand( ICommand command, object parameter, IInputElement target )
        {
            bool canExecute = false;
            RoutedCommand routed = command as RoutedCommand;
            // A RoutedCommand is queried against target so that routing starts there; other
            // ICommand implementations get no target.
            if ( routed != null )
                canExecute = routed.CanExecute( parameter, target );
            else
                canExecute = command.CanExecute( parameter );
            return canExecute;
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="command">Command object</param>
        /// <param name="parameter">Optional parameter value (dependency property object)</param>
        /// <param name="target">Target IInputElement</param>
        internal static void ExecuteCommand( ICommand command, object parameter, IInputElement target )
        {
            RoutedCommand routed = command as RoutedCommand;
            if ( routed != null )
            {
                // Execution is skipped without notice when CanExecute is false, so the caller gets
                // no sign that nothing ran.
                if ( routed.CanExecute( parameter, target ) )
                    routed.Execute( parameter, target );
            }
            else
            {
                if ( command.CanExecute( parameter ) )
                    command.Execute( parameter );
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Performs events in the dispacher of the current application.
        /// Function is usefull in a bottleneck parts of a application
        /// to evoke the GUI redrawing-process, when a long-time-running
        /// calculation is in progress.
        /// </summary>
        public static void DoEvents()
        {
            // Invoke is synchronous: it queues an empty delegate at Background priority and
            // returns only when the dispatcher reaches it, by which time pending higher-priority
            // work such as input and rendering has run. Without a current Application nothing
            // happens.
            if ( Application.Current != null )
                Application.Current.Dispatcher.Invoke( DispatcherPriority.Background, new ThreadStart( delegate { } ) );
        }

        // ------------------------------------------------------------------
        // Creates a new instance of a known UI element type (Control)
        /// <summary>
        /// Creates the UIELement from known type data source.
        /// </summary>
        /// <param name="source">source to create visible contorl from it</param>
        /// <returns>new UIElement or null when error value in type param</returns>
        public static UIElement CreateUIElement( object source )
        {
            // A UIElement source is copied through a XAML round trip, so the result is a separate
            // instance from the source.
            if ( source is UIElement uie )
            {
                return CloneUIElement( uie );
            }

            else if ( source is Style stl )
            {
                Type tpe = stl.TargetType;
                if ( tpe != null )
                {
                    // Activator needs a public parameterless constructor on TargetType; the casts
                    // throw InvalidCastException if that type is not a FrameworkElement (for a
                    // Style) or a Control (for a template).
                    UIElement newUIE = ( UIElement )Activator.CreateInstance( tpe );
                    ( ( FrameworkElement )newUIE ).Style = stl;
                    return newUIE;
                }
            }

            else if ( source is ControlTemplate ctp )
            {
                Type tpe = ctp.TargetType;
                if ( tpe != null )
                {
                    UIElement newUIE = ( UIElement )Activator.CreateInstance( tpe );
                    ( ( Control )newUIE ).Template = ctp;
                    return newUIE;
                }
            }

            // Any other source, including null or a Style or template without a TargetType, gives
            // null.
            return null;
        }

        // ------------------------------------------------------------------
        // Procedure create a clone of the UIElements
        public static UIElement CloneUIElement( UIElement orig )
        {
            if ( orig == null )
                return null;

            var stringWriter = new StringWriter();
            // XamlWriter writes the element's current tree to a string and XamlReader builds a
            // new, independent tree from it, so the copy holds only what XamlWriter can write.
            XamlWriter.Save( orig, stringWriter );

            var stringReader = new StringReader( stringWriter.ToString() );
            var xmlReader = XmlReader.Create( stringReader, new XmlReaderSettings() );
            var uiE = ( UIElement )XamlReader.Load( xmlReader );
            return uiE;
        }

        // ------------------------------------------------------------------
        public static DependencyObject FindChildByTypeInTemplate( Type type, FrameworkElement templatedParent )
        {
            if ( templatedParent == null )
                throw new ArgumentNullException( "templatedParent" );

            // A null type throws from FindChildren. The level-order search returns the nearest
            // match whose TemplatedParent is templatedParent, which skips elements that belong to
            // other templates; a match that is not a FrameworkElement is returned without that
            // check.
            foreach ( DependencyObject child in SiCVisualTreeTools.FindChildren( templatedParent, type ) )
            {
                if ( child is FrameworkElement fE )
                {
                    if ( fE.TemplatedParent != templatedParent )
                        continue;
                    return fE;
                }
                else
                {
                    return child;
                }
            }

            return null;
        }

        // ------------------------------------------------------------------
        public static DependencyObject FindName( string name, DependencyObject element )
        {
            if ( name == null )
                throw new ArgumentNullException( "name" );
            if ( element == null )
                throw new ArgumentNullException( "element" );

            DependencyObject f_ret = null;
            // A ContentElement is mapped to its Visual parent so the namescope lookup can run; if
            // that element itself carries the name, the original element is returned, not its
            // visual.
            DependencyObject visual = SiCVisualTreeTools.GetVisualOf( element );
            if ( visual is FrameworkElement fE )
            {
                if ( name.Equals( fE.Name, StringComparison.InvariantCulture ) )
                    return element;

                // FrameworkElement.FindName looks in the namescope the element belongs to.
                f_ret = fE.FindName( name ) as DependencyObject;
            }

            if ( f_ret == null )
            {
                // redirect search
                DependencyObject seekedBranch = null;
                DependencyObject seekedParent = element;
                // This fallback runs when the namescope has no entry: it first searches every
                // descendant of element, nearest level first.
                f_ret = SiCVisualTreeTools.FindChild( seekedParent, name );
                while ( ( f_ret == null ) && ( seekedParent != null ) )
                {
                    // The search then climbs one ancestor at a time and looks through that
                    // ancestor's other children and their subtrees, skipping the branch already
                    // searched. Example: for element E under panel P under window W, it searches
                    // E's subtree, then P's other children, then W's other children, and the first
                    // hit at the nearest ancestor wins.
                    seekedBranch = seekedParent;
                    seekedParent = VisualTreeHelper.GetParent( seekedBranch );
                    if ( seekedParent == null )
                        break;

                    var bedObjs = SiCVisualTreeTools.GetChildren( seekedParent, seekedBranch );
                    foreach ( var bedO in SiCVisualTreeTools.FindChildrenInternal( bedObjs, null, name ) )
                        return bedO;
                }
            }

            // Null when neither the namescope nor the climb to the root finds the name.
            return f_ret;
        }

        // ------------------------------------------------------------------
        public static DependencyObject FindByPathName( string name, DependencyObject baseElement )
        {
            // Without a base element the search starts at the application's main window; with
            // neither, null is returned.
            var cBObj = baseElement ?? Application.Current?.MainWindow;
            // Each dotted segment is resolved starting from the result of the one before. Example:
            // "panel.ok" finds panel near the base, then ok near panel, and any segment that finds
            // nothing ends the walk with null.
            var names = name.Split( '.' );
            foreach ( var n in names )
            {
                if ( cBObj == null )
                    return null;
                cBObj = FindName( n, cBObj );
            }
            return cBObj;
        }

        // ------------------------------------------------------------------
        public static object GetValue( object item, string propertyNamePath )
        {
            // Reads the named property from item the way grouping by PropertyGroupDescription
            // would, at group level 0 with no culture.
            return new PropertyGroupDescription( propertyNamePath ).GroupNameFromItem( item, 0, null );
        }

        // ------------------------------------------------------------------
        public static object GetValueUsingReflection( object item, string propertyName )
        {
            if ( item != null && propertyName != null )
            {
                // Public and non-public instance properties are both found; static ones are not.
                PropertyInfo pi = item.GetType().GetProperty( propertyName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
                if ( pi != null )
                    return pi.GetValue( item );
            }
            // UnsetValue rather than null marks a missing property or a null argument, so a
            // property whose value is null can still be told apart.
            return DependencyProperty.UnsetValue;
        }
        // ------------------------------------------------------------------
        public static IList<DependencyObject> ListNotCollapsed( IEnumerable children )
        {
            // Keeps only UIElement and UIElement3D items, and only those not Collapsed; Hidden
            // ones stay, and any other object is dropped.
            List<DependencyObject> list = new List<DependencyObject>();
            foreach ( object child in children )
            {
                UIElement e = child as UIElement;
                if ( e != null )
                {
                    if ( e.Visibility != Visibility.Collapsed )
                        list.Add( e );
                }
                else
                {
                    UIElement3D e3d = child as UIElement3D;
                    if ( e3d != null )
                        if ( e3d.Visibility != Visibility.Collapsed )
                            list.Add( e3d );
                }
            }

            return list;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Eine Zahlen-Typ (Integer oder Real).
        /// </summary>
        /// <param name="value">Wert.</param>
        /// <returns>IsNumberType</returns>
        public static bool IsNumType( object value )
        {
            if ( value is IConvertible conv )
            {
                // Enum values return true too, because an enum reports the type code of its
                // underlying integer type. Boolean, Char, String and DateTime return false.
                // Example: 5 is Int32, so true; "5" is String, so false.
                switch ( conv.GetTypeCode() )
                {
                    case TypeCode.Byte:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.SByte:
                    case TypeCode.Single:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Eine Zahlen-Typ (Integer oder Real).
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Ist der uebergebene Type vom Typ Numeric?</returns>
        public static bool IsNumType( Type type )
        {
            if ( type != null )
            {
                // A Nullable<int> type reports TypeCode.Object and returns false; enum types
                // return true through their underlying type.
                switch ( Type.GetTypeCode( type ) )
                {
                    case TypeCode.Byte:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.SByte:
                    case TypeCode.Single:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        return true;
                }
            }
            return false;
        }

        // ------------------------------------------------------------------
        public static Rect GetContentBounds( DependencyObject visual )
        {
            Visual v = visual as Visual;

            if ( v == null )
                return Rect.Empty;

            // Covers only what the visual draws itself; when that is Empty, a FrameworkElement
            // falls back to a rectangle at the origin with its RenderSize.
            var retVal = VisualTreeHelper.GetContentBounds( v );

            if ( retVal.IsEmpty )
            {
                if ( v is FrameworkElement fE )
                    return new Rect( fE.RenderSize );
            }

            return retVal;
        }

        // ------------------------------------------------------------------
        public static object GetDataContext(DependencyObject source, bool throwsError = false )
        {
            if ( source == null )
            {
                if ( throwsError )
                    throw new ArgumentNullException( "source" );
                return null;
            }

            // FrameworkElement and FrameworkContentElement each define DataContext with no shared
            // base member, so each is checked on its own; throwsError chooses between an exception
            // and null for bad input.
            if ( source is FrameworkElement fE )
                return fE.DataContext;

            if ( source is FrameworkContentElement fCE )
                return fCE.DataContext;

            if ( throwsError )
                throw new ArgumentException( "source must be a FrameworkElement or a FrameworkContentElement" );
            return null;
        }

        // ------------------------------------------------------------------
        private class BindingTarget : DependencyObject
        {
            /// <summary>
            /// A single object-valued dependency property, registered as Prop on this private type
            /// with no metadata, so its default is null.
            /// </summary>
            public static readonly DependencyProperty PropProperty = DependencyProperty.Register( "Prop", typeof( object ), typeof( BindingTarget ) );

            public object Prop
            {
                get { return GetValue( PropProperty ); }
                set { SetValue( PropProperty, value ); }
            }
        }
    }
}
