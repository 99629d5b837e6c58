/*
 * Static helpers that walk the WPF visual tree through VisualTreeHelper: downward to find
 * descendants, upward to find ancestors, and text dumps for diagnostics. The downward searches
 * share one lazy routine that yields every child of a level and then recurses on that whole level,
 * so matches come out nearest level first and a caller that takes one result stops early. The
 * FindChild and FindChildren overloads and the front-of search all run through that routine or its
 * depth-limited twin, filtering by type and by FrameworkElement name where given. Upward helpers
 * follow GetParent to the root, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace FenraNo
{
    /// <summary>
    /// Tools for working with visual tree.
    /// </summary>
    public static class SiCVisualTreeTools
    {
        // == METHODS ==

        // ----------------------------------------------------------------------
        public static DependencyObject FindChild( DependencyObject baseVisual, Type childType )
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );
            if ( childType == null )
                throw new ArgumentNullException( "childType" );

            // A null name turns the name filter off, so any descendant of childType matches; the
            // first one in level order is returned, or null if there is none.
            return FindChildInternal( baseVisual, childType, null );
        }

        // ----------------------------------------------------------------------
        public static DependencyObject FindChild( DependencyObject baseVisual, string name )
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );
            if ( name == null )
                throw new ArgumentNullException( "name" );

            // With no type filter, only FrameworkElement descendants can match, since only their
            // Name is compared; the nearest level wins.
            return FindChildInternal( baseVisual, null, name );
        }

        // ----------------------------------------------------------------------
        public static T FindChild<T>( DependencyObject baseVisual )
            where T : DependencyObject
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );

            // The cast cannot fail, because the search only yields objects for which
            // typeof(T).IsInstanceOfType is true, and a null result casts to null.
            return ( T )FindChildInternal( baseVisual, typeof( T ), null );
        }

        // ----------------------------------------------------------------------
        public static T FindChild<T>( DependencyObject baseVisual, string name )
            where T : DependencyObject
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );

            // A null name is accepted here and drops the name filter, which makes this call the
            // same as FindChild<T>(baseVisual).
            return ( T )FindChildInternal( baseVisual, typeof( T ), name );
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<DependencyObject> FindChildren( DependencyObject baseVisual, Type childType )
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );
            if ( childType == null )
                throw new ArgumentNullException( "childType" );

            // The argument checks run at once because this method is not itself an iterator; the
            // tree walk starts only when the result is enumerated.
            return FindChildrenInternal( new DependencyObject[] { baseVisual }, childType, null );
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<T> FindChildren<T>( DependencyObject baseVisual, int depth )
           where T : DependencyObject
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );

            // This method contains yield, so the null check above runs at the first MoveNext, not
            // at the call. depth counts levels: 1 yields only matching direct children, 2 adds
            // grandchildren, and 0 or less yields nothing.
            foreach ( DependencyObject dO in FindChildrenInternal( new DependencyObject[] { baseVisual }, typeof( T ), null, depth ) )
            {
                T dOunBox = ( T )dO;
                yield return dOunBox;
            }
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<T> FindChildren<T>( DependencyObject baseVisual )
           where T : DependencyObject
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );

            // There is no depth limit, so the whole subtree is searched nearest level first; the
            // null check is again deferred to the first MoveNext.
            foreach ( DependencyObject dO in FindChildrenInternal( new DependencyObject[] { baseVisual }, typeof( T ), null ) )
            {
                T dOunBox = ( T )dO;
                yield return dOunBox;
            }
        }

        // ----------------------------------------------------------------------
        // Finds child only down not to hyper children.
        private static DependencyObject FindChildInternal( DependencyObject parent, Type childType, string name )
        {
            // Returning from inside the loop stops the lazy search at the first match instead of
            // walking the rest of the tree; the method returns null only when the loop never runs.
            foreach ( DependencyObject child in FindChildrenInternal( new DependencyObject[] { parent }, childType, name ) )
            {
                return child;
            }
            return null;
        }

        // ----------------------------------------------------------------------
        // Depth wide search.
        internal static IEnumerable<DependencyObject> FindChildrenInternal( IEnumerable<DependencyObject> parents, Type childType, string name )
        {
            // Every child of this level goes into the next level, matching or not, so the search
            // continues under all of them. Example: a root with children A and B, where A has
            // child C, tests A and B first and C after, so a match at A or B is yielded before C.
            var childrenLevel = new List<DependencyObject>();
            foreach ( DependencyObject child in GetChildren( parents ) )
            {
                if ( child != null &&
                     ( childType == null || childType.IsInstanceOfType( child ) ) &&
                     ( name == null || ( child is FrameworkElement && name.Equals( ( ( FrameworkElement )child ).Name, StringComparison.InvariantCulture ) ) )
                   )
                    yield return child;

                childrenLevel.Add( child );
            }

            // Recursion ends at a level with no children; while enumerating, one nested iterator
            // is live for each tree level reached.
            if ( childrenLevel.Count > 0 )
            {
                foreach ( DependencyObject child in FindChildrenInternal( childrenLevel, childType, name ) )
                {
                    yield return child;
                }
            }
        }

        // ----------------------------------------------------------------------
        // Depth limited wide search.
        private static IEnumerable<DependencyObject> FindChildrenInternal( IEnumerable<DependencyObject> parents, Type childType, string name, int depth )
        {
            var childrenLevel = new List<DependencyObject>();
            // Works like the unlimited search, but each recursion passes depth - 1, and a level is
            // searched only while depth is above zero.
            if ( depth > 0 )
            {
                foreach ( DependencyObject child in GetChildren( parents ) )
                {
                    if ( child != null &&
                         ( childType == null || childType.IsInstanceOfType( child ) ) &&
                         ( name == null || ( child is FrameworkElement && name.Equals( ( ( FrameworkElement )child ).Name, StringComparison.InvariantCulture ) ) )
                       )
                        yield return child;

                    childrenLevel.Add( child );
                }

                if ( childrenLevel.Count > 0 )
                {
                    foreach ( DependencyObject child in FindChildrenInternal( childrenLevel, childType, name, depth - 1 ) )
                    {
                        yield return child;
                    }
                }
            }
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<DependencyObject> GetChildren( IEnumerable<DependencyObject> parents )
        {
            // Yields the direct children of each parent in turn, in VisualTreeHelper index order,
            // and no grandchildren; being an iterator, it checks for null only when enumeration
            // starts.
            if ( parents == null )
                throw new ArgumentNullException( "parents" );

            foreach ( DependencyObject parent in parents )
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount( parent );

                for ( int i = 0; i < childrenCount; ++i )
                {
                    yield return VisualTreeHelper.GetChild( parent, i );
                }
            }
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<DependencyObject> GetChildrenRecursive( DependencyObject parent )
        {
            if ( parent == null )
                throw new ArgumentNullException( "parent" );

            // The wrapper makes the null check throw at the call. The iterator it returns is
            // pre-order depth-first, each child followed by its whole subtree before its next
            // sibling, unlike the level-by-level FindChildren.
            return GetChildrenRecursiveInternal( parent );
        }

        // ----------------------------------------------------------------------
        private static IEnumerable<DependencyObject> GetChildrenRecursiveInternal( DependencyObject parent )
        {
            if ( parent != null )
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount( parent );

                for ( int i = 0; i < childrenCount; ++i )
                {
                    DependencyObject child = VisualTreeHelper.GetChild( parent, i );
                    if ( child != null )
                    {
                        yield return child;
                        foreach ( DependencyObject c in GetChildrenRecursiveInternal( child ) )
                            yield return c;
                    }
                }
            }
        }

        // ----------------------------------------------------------------------
        public static int EnumChildrenRecursive( DependencyObject parent )
        {
            if ( parent == null )
                throw new ArgumentNullException( "parent" );

            // With no handler the walk only counts: each non-null descendant once, the root
            // excluded.
            return EnumChildrenRecursiveInternal<object>( parent, parent, null, null );
        }

        // ----------------------------------------------------------------------
        public static int EnumChildrenRecursive<TParam>( DependencyObject parent, SiCEnumElementHandler<TParam> enumHandler, TParam parameter )
        {
            if ( parent == null )
                throw new ArgumentNullException( "parent" );

            // The handler is called for each descendant with the original root, that descendant
            // and parameter.
            return EnumChildrenRecursiveInternal<TParam>( parent, parent, enumHandler, parameter );
        }

        // ----------------------------------------------------------------------
        private static int EnumChildrenRecursiveInternal<TParam>(
            DependencyObject parent, DependencyObject subParent, SiCEnumElementHandler<TParam> enumHandler, TParam parameter )
        {
            // Returns the number of descendants visited under subParent. parent stays the original
            // root at every depth, so the handler always receives it. Example: a root with
            // children A and B, where A has three children, counts 5; if the handler sets its flag
            // on A, the count is 2, because A is still counted but its subtree is skipped.
            int count = 0;
            if ( subParent != null )
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount( subParent );
                for ( int i = 0; i < childrenCount; ++i )
                {
                    DependencyObject child = VisualTreeHelper.GetChild( subParent, i );
                    if ( child != null )
                    {
                        // The flag is reset for each child, and the handler sets it through ref to
                        // prune that child's subtree.
                        bool dummy = false;
                        if ( enumHandler != null )
                            enumHandler( parent, child, parameter, ref dummy );

                        ++count;

                        if ( !dummy )
                            count += EnumChildrenRecursiveInternal<TParam>( parent, child, enumHandler, parameter );
                    }
                }
            }
            return count;
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<DependencyObject> GetChildren( DependencyObject parent )
        {
            // Direct children only, with nothing excluded.
            return GetChildren( parent, null );
        }

        // ----------------------------------------------------------------------
        internal static IEnumerable<DependencyObject> GetChildren( DependencyObject parent, DependencyObject noThisElement )
        {
            if ( parent == null )
                throw new ArgumentNullException( "parent" );

            // Yields each direct child except noThisElement, compared by reference; FindName uses
            // this to skip the branch it has already searched. As an iterator, this method checks
            // parent for null only at the first MoveNext.
            int childrenCount = VisualTreeHelper.GetChildrenCount( parent );

            for ( int i = 0; i < childrenCount; ++i )
            {
                DependencyObject childElement = VisualTreeHelper.GetChild( parent, i );
                if ( noThisElement != childElement )
                    yield return childElement;
            }
        }

        // ----------------------------------------------------------------------
        public static bool IsChildOf( DependencyObject parent, DependencyObject child )
        {
            if ( parent == null )
                throw new ArgumentNullException( "parent" );
            if ( child == null )
                throw new ArgumentNullException( "child" );

            // A node does not count as its own child, so equal arguments return false at once.
            // Otherwise the loop follows GetParent upward until it reaches parent (true) or passes
            // the root (false). Example: for Window > Grid > Button, IsChildOf(Window, Button) is
            // true and IsChildOf(Button, Window) is false.
            if ( child != parent )
                while ( child != null )
                {
                    if ( child == parent )
                        return true;
                    child = VisualTreeHelper.GetParent( child );
                }
            return false;
        }

        // ----------------------------------------------------------------------
        public static T FindParent<T>( DependencyObject child, bool includeChild = false )
            where T : DependencyObject
        {
            // The cast holds because the non-generic overload returns only instances of typeof(T),
            // or null.
            return ( T )FindParent( child, typeof( T ), includeChild );
        }

        // ----------------------------------------------------------------------
        public static DependencyObject FindParent( DependencyObject child, Type type, bool includeChild = false )
        {
            if ( child == null )
                throw new ArgumentNullException( "child" );

            // By default the search starts at the parent, so an element of the requested type does
            // not find itself; includeChild makes the element a candidate too.
            if ( !includeChild )
                child = VisualTreeHelper.GetParent( child );

            while ( child != null )
            {
                if ( type.IsInstanceOfType( child ) )
                    return child;

                child = VisualTreeHelper.GetParent( child );
            }
            return null;
        }

        // ----------------------------------------------------------------------
        public static T FindParent<T>( DependencyObject child, string name, bool includeChild = false )
            where T : DependencyObject
        {
            return ( T )FindParent( child, typeof( T ), name, includeChild );
        }

        // ----------------------------------------------------------------------
        public static DependencyObject FindParent( DependencyObject child, Type type, string name, bool includeChild = false )
        {
            if ( child == null )
                throw new ArgumentNullException( "child" );

            if ( !includeChild )
                child = VisualTreeHelper.GetParent( child );

            while ( child != null )
            {
                // An ancestor must pass the type test first. Then, if a name is given, the value
                // SiCWpfTools.GetName reports for that ancestor must equal the name under ordinal,
                // case-sensitive string equality.
                if ( type.IsInstanceOfType( child ) )
                {
                    if ( name == null )
                        return child;
                    if ( SiCWpfTools.GetName( child ) == name )
                        return child;
                }

                child = VisualTreeHelper.GetParent( child );
            }
            return null;
        }

        // ----------------------------------------------------------------------
        public static Point GetCenterPoint( UIElement uie )
        {
            // The center is in the element's own coordinates and comes from its last RenderSize.
            // Example: 200 by 100 gives (100, 50).
            Size size = uie.RenderSize;
            return new Point( size.Width / 2d, size.Height / 2d );
        }

        // ----------------------------------------------------------------------
        public static string VisualTreeToString( DependencyObject root )
        {
            // A null root produces a message string instead of an exception.
            if ( root == null )
                return "VisualTreeToString(): root in <NULL>";

            var sb = new StringBuilder();
            // Starts at level 0, so the root has no indent and each deeper level adds two spaces.
            VisualTreeToString( sb, root, 0 );
            return sb.ToString();
        }
        // ----------------------------------------------------------------------
        private static void VisualTreeToString( StringBuilder sb, DependencyObject vis, int level )
        {
            // Pre-order: a node's line is written before its children, and each child is one level
            // deeper.
            VisualToString( sb, vis, level );

            int num = VisualTreeHelper.GetChildrenCount( vis );
            for ( int i = 0; i < num; i++ )
            {
                VisualTreeToString( sb, VisualTreeHelper.GetChild( vis, i ), level + 1 );
            }
        }

        // ----------------------------------------------------------------------
        public static string VisualPathToString( DependencyObject root )
        {
            if ( root == null )
                return "VisualPathToString(): root in <NULL>";

            var sb = new StringBuilder();
            int level = 0;
            // level is passed by ref so that it grows as the recursion unwinds from the root back
            // down to this element.
            VisualPathToString( sb, root, ref level );
            return sb.ToString();
        }

        // ----------------------------------------------------------------------
        private static void VisualPathToString( StringBuilder sb, DependencyObject vis, ref int level )
        {
            if ( vis == null )
                return;
            // Recursing to the parent first writes the root before its descendants; the root gets
            // level 0, and each step back down adds one. Example: for a Button in a Grid in a
            // Window, the lines are Window with no indent, Grid with 2 spaces and Button with 4.
            VisualPathToString( sb, VisualTreeHelper.GetParent( vis ), ref level );
            VisualToString( sb, vis, level );
            ++level;
        }

        // ----------------------------------------------------------------------
        public static string VisualToString( DependencyObject root )
        {
            if ( root == null )
                return "VisualPathToString(): root in <NULL>";

            var sb = new StringBuilder();
            // Level -1 turns off both the indent and the trailing newline, which gives a single
            // line.
            VisualToString( sb, root, -1 );
            return sb.ToString();
        }

        // ----------------------------------------------------------------------
        private static void VisualToString( StringBuilder sb, DependencyObject vis, int level )
        {
            if ( level >= 0 )
            {
                sb.Append( new string( ' ', level * 2 ) );
            }

            // Each entry is "-- ", then the full type name, then for a FrameworkElement its Name
            // in single quotes.
            sb.Append( "-- " );
            sb.Append( vis.GetType().FullName );
            var i = vis as FrameworkElement;
            if ( i != null )
            {
                sb.Append( " '" );
                sb.Append( i.Name );
                sb.Append( '\'' );
            }
            if ( level >= 0 )
            {
                sb.AppendLine();
            }
        }

        // ----------------------------------------------------------------------
        public static IEnumerable<DependencyObject> FindVisualsInFrontOf( DependencyObject baseVisual, Type filterType )
        {
            if ( baseVisual == null )
                throw new ArgumentNullException( "baseVisual" );
            if ( filterType == null )
                throw new ArgumentNullException( "filterType" );

            // The first internal call passes no branch to skip, so every child of baseVisual and
            // its matching descendants come first; after that the walk climbs.
            return FindVisualsInFrontOfInternal( baseVisual, null, filterType );
        }

        // ----------------------------------------------------------------------
        // StackOverflowException defeat with yield-method.
        private static IEnumerable<DependencyObject> FindVisualsInFrontOfInternal( DependencyObject parent, DependencyObject thisBeforNot, Type filterType )
        {
            if ( parent != null )
            {
                // ret is true from the start only on the first call. At higher levels it turns
                // true after the child equal to thisBeforNot, the branch the walk has just come up
                // from, so only siblings later in child order, and their matching descendants, are
                // yielded. Example: for parent P with children A, B, C, coming up from B yields C
                // and its matches but not A.
                bool ret = thisBeforNot == null;
                int childrenCount = VisualTreeHelper.GetChildrenCount( parent );
                for ( int i = 0; i < childrenCount; ++i )
                {
                    DependencyObject v = VisualTreeHelper.GetChild( parent, i );
                    if ( v != null )
                    {
                        if ( ret )
                        {
                            if ( filterType == null || filterType.IsAssignableFrom( v.GetType() ) )
                                yield return v;

                            // Descendants are searched level by level with the same type filter;
                            // names are not checked.
                            foreach ( DependencyObject dO in FindChildrenInternal( new DependencyObject[] { v }, filterType, null ) )
                                yield return dO;
                        }

                        if ( v == thisBeforNot )
                            ret = true;
                    }
                }
                // The walk then moves one level up and tells the next call which child to start
                // after; it ends above the root, where GetParent returns null.
                foreach ( DependencyObject dO in FindVisualsInFrontOfInternal( VisualTreeHelper.GetParent( parent ), parent, filterType ) )
                    yield return dO;
            }
        }

        // ----------------------------------------------------------------------
        public static Visual GetRootVisual( DependencyObject child )
        {
            if ( child == null )
                throw new ArgumentNullException("child");

            // PresentationSource is null when the element is not connected to one, for example
            // before its window is shown, and null is returned then.
            var pSource = PresentationSource.FromDependencyObject( child );
            if ( pSource == null )
                return null;
            return pSource.RootVisual;
        }

        // ----------------------------------------------------------------------
        public static DependencyObject GetVisualOf( object obj )
        {
                 // Visual and Visual3D objects are returned as they are. FrameworkContentElement
                 // is tested before ContentElement because it derives from it; for either, the
                 // parent is returned only if it is itself a Visual, and otherwise the result is
                 // null.
                 if ( obj is Visual ) 
                return ( DependencyObject )obj;
            else if ( obj is System.Windows.Media.Media3D.Visual3D ) 
                return ( DependencyObject )obj;
            else if ( obj is FrameworkContentElement fcek ) 
                return fcek.Parent as Visual;
            else if ( obj is ContentElement ce ) 
                return ContentOperations.GetParent( ce ) as Visual;
            else
                return null;
        }
    }
}
