/*
 * Turns any object into readable text, or into C#-like statements that rebuild it, by walking its
 * public fields and properties through reflection. The public MemberToString overloads build a
 * header and footer and pass the work to MemberToStringInternal. That method sorts each member
 * into plain assignments, expanded nested objects and lists, and recurses through ListToString for
 * enumerables and for types in the additional-parse table. IsDefaultValue decides for each member
 * whether it is left out, using the verbosity flags, the per-name overrides, the ignore string and
 * DefaultValue or SiCIgnoreValue attributes. The three static tables act as process-wide settings,
 * so what is registered before a call shapes every later call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace FenraNo.Diagnostics
{
	public static class SiCMessageMemberFormat
	{
		/// <summary>
		/// Flags combine bitwise and take effect only through IsDefaultValue; Everything, being
		/// zero, skips that check entirely.
		/// </summary>
		[Flags]
		public enum OutputVerbosity
		{
			Everything					= 0b0000000,
			OmitNullValues				= 0b0000001,
			OmitEmptyStrings			= 0b0000010,
			OmitIgnoreValues			= 0b0000100,
			OmitNumericDefault			= 0b0001000,
			OmitBooleanDefault			= 0b0010000,
			OmitEnumDefault				= 0b0100000,
			OmitDefaultValues			= 0b1000000,
			/// <summary>
			/// Holds every Omit flag except OmitBooleanDefault, yet a bool equal to its member
			/// default is still dropped through OmitDefaultValues.
			/// </summary>
			OmitAllDefaults				= OmitNullValues | OmitEmptyStrings | OmitIgnoreValues | OmitNumericDefault | OmitEnumDefault | OmitDefaultValues,
			Default						= OmitAllDefaults,
		}

		/// <summary>
		/// Values whose ToString equals this string count as ignore values and are dropped when
		/// OmitIgnoreValues is set.
		/// </summary>
		public static void SetIgnoreString( string newValue )
		{
			_ignoreString = newValue;
		}

		/// <summary>
		/// The override is keyed by member name alone, so it applies to a member of that name on
		/// every type. True forces output and false forces omission, ahead of all verbosity checks.
		/// </summary>
		public static void SetPropertyOutputOverride( string propertyName, bool alwaysoutput )
		{
			_propertyOutputOverrides[ propertyName ] = alwaysoutput;
		}

		public static void ResetPropertyOutputOverride( string propertyName )
		{
			_propertyOutputOverrides.Remove( propertyName );
		}

		/// <summary>
		/// A null parseFunction registers the type for recursive expansion. A type already present
		/// keeps its entry unless a non-null function is given, so registering with null never
		/// clears a custom parser.
		/// </summary>
		public static void AddAdditionalParseType( Type typeToAdd, Func<object, string, string, string> parseFunction = null )
		{
			if( !_additionalParseTypes.ContainsKey( typeToAdd ))
			{
				_additionalParseTypes.Add( typeToAdd, parseFunction );
			}
			else if( parseFunction != null )
			{
				_additionalParseTypes[ typeToAdd ] = parseFunction;
			}
		}

		/// <summary>
		/// Adds types for recursive expansion only and leaves existing entries, custom parsers
		/// included, as they are.
		/// </summary>
		public static void AddAdditionalParseTypeRange( IEnumerable<Type> typesToAdd )
		{
			foreach( Type type in typesToAdd )
			{
				if( !_additionalParseTypes.ContainsKey( type ))
				{
					_additionalParseTypes.Add( type, null );
				}
			}
		}

		public static void RemoveAdditionalParseType( Type TypeToRemove )
		{
			_additionalParseTypes.Remove( TypeToRemove );
		}

		/// <summary>
		/// The caller supplies the text written before each member name and after each value; a
		/// null object gives an empty string.
		/// </summary>
		public static String MemberToString( Object obj, String fieldPrefix, String fieldSuffix, Boolean sourceCodeMode = false, OutputVerbosity verbosity = OutputVerbosity.OmitAllDefaults )
		{
			StringBuilder sBuilder = new StringBuilder( );

			// In source-code mode the header opens a block that declares a variable named my_ plus
			// the type name, and the footer posts that variable and closes the block. In text mode
			// the header is a title line and the footer is empty.
			if( obj != null )
			{
				/* Member Header */
				String headerPrefix		= GenerateObjectHeader( String.Empty, sourceCodeMode == true ? ";" + Environment.NewLine : Environment.NewLine,
																obj.GetType( ).Name, obj.GetType( ).Name, sourceCodeMode );
				
				/* Member Footer */
				String footerSuffix		= sourceCodeMode == true ? "\tPOST(new _InsertMessageTypeHere_(" +
																	GetObjectVariableName( obj.GetType( ).Name ) +
																	"));" + Environment.NewLine +
																	"}"
																 : String.Empty;


				/* Main member To String */
				MemberToStringInternal( sBuilder, obj, fieldPrefix, fieldSuffix, headerPrefix, footerSuffix, "\t", sourceCodeMode, verbosity );
			}

			return sBuilder.ToString( );
		}

		/// <summary>
		/// Takes the variable name from the type name. For a class Foo whose int A is 5 (and 0 in a
		/// new Foo), source-code mode gives '// Object of type Foo', '{', '\tFoo my_Foo;',
		/// '\tmy_Foo.A = 5;', the POST line and '}'. Text mode gives a blank line, 'Object Foo of
		/// Type Foo:' and '\tA = 5'.
		/// </summary>
		public static String MemberToString( Object			obj, 
											 Boolean		sourceCodeMode = false,
											 OutputVerbosity	verbosity = OutputVerbosity.OmitAllDefaults )
		{
			StringBuilder sBuilder = new StringBuilder( );

			if( obj != null )
			{
				/* Member Header */
				String headerPrefix		= GenerateObjectHeader( String.Empty, sourceCodeMode == true ? ";" + Environment.NewLine : Environment.NewLine,
																obj.GetType( ).Name, obj.GetType( ).Name, sourceCodeMode );
				
				/* Member Footer */
				String footerSuffix		= sourceCodeMode == true ? "\tPOST(new _InsertMessageTypeHere_(" +
																	GetObjectVariableName( obj.GetType( ).Name ) +
																	"));" + Environment.NewLine +
																	"}"
																 : String.Empty;


				/* Main member To String */
				MemberToStringInternal( sBuilder, obj, GetObjectVariableName( obj.GetType( ).Name ), sourceCodeMode == true ? ";" + Environment.NewLine : Environment.NewLine, headerPrefix, footerSuffix, "\t", sourceCodeMode, verbosity );
			}
				
			return sBuilder.ToString( );
		}

		/// <summary>
		/// Writes each element through MemberToStringInternal one tab deeper and names item n as
		/// itemPrefix plus n. So a list Items in source-code mode gives my_Items0, my_Items1, which
		/// the item footers add to the parent with AddTail.
		/// </summary>
		private static void ListToString( StringBuilder sb, String name, String parentObjectName, Object value, IEnumerable ienum, String itemPrefix, String itemSuffix, String indentString, Boolean sourceCodeMode, OutputVerbosity verbosity )
		{
			if( sb != null && ienum != null )
			{
				StringBuilder tmpSub	= new StringBuilder( );
				String joinStr			= itemSuffix + "\t";

				tmpSub.Append( sourceCodeMode == true ? " // " + itemSuffix + name+ " = " + GetValueString( value ) + " Items: "
													  : "Items of " + name );

				tmpSub.Clear( );

				int idx = 0;
				foreach( Object listItem in ienum )
				{
					String listItemPrefix = String.Format( "{0}{1}", itemPrefix, idx );
					MemberToStringInternal( tmpSub, listItem, listItemPrefix, itemSuffix, GenerateListItemObjectHeader( name, indentString, joinStr, idx, listItem?.GetType( ).Name, sourceCodeMode ), GenerateListItemObjectFooter( listItemPrefix, name, itemSuffix, indentString, parentObjectName, sourceCodeMode ), indentString + "\t", sourceCodeMode, verbosity );
					idx++;
				}

				// An empty enumeration writes nothing, not even the List heading; the length shown
				// is the number of items iterated.
				if( idx > 0 )
				{
					sb.Append( sourceCodeMode == true ? String.Format( "{0}// List {1} Length {2} {3}{4}", indentString, name, idx, Environment.NewLine, tmpSub )
													  : String.Format( "{0}List {1} Length: {2}:{3}{4}{5}", indentString, name, idx, Environment.NewLine, Environment.NewLine, tmpSub ) );
				}
			}
		}

		/// <summary>
		/// Writes obj to sb only when some part is produced. Strings, enums and other value types
		/// become one line of type and quoted value, and enumerables become a list. Any other
		/// object is split into three buffers, so assignments come first, then expanded objects,
		/// then lists, all between outputPrefix and outputSuffix.
		/// </summary>
		private static void MemberToStringInternal( StringBuilder sb, Object obj, String valuePrefix, String valueSuffix, String outputPrefix, String outputSuffix, String indentString, Boolean sourceCodeMode, OutputVerbosity verbosity )
		{
			if( obj != null )
			{
				// The Type is appended through its ToString, which gives the full name, so a boxed
				// 5 prints as System.Int32: "5"; this is how list items of simple types appear.
				if( obj is String || obj.GetType( ).IsEnum || obj.GetType( ).IsValueType )
				{
					sb.Append( indentString ).Append( obj.GetType( ) ).Append( ": \"" ).Append( obj ).Append( "\"" ).Append( valueSuffix );
					return;
				}


				StringBuilder tmpFields			= new StringBuilder( );
				StringBuilder tmpObjects		= new StringBuilder( );
				StringBuilder tmpLists			= new StringBuilder( );
				Boolean fieldSeperatorAppended	= false;

				if( obj is IEnumerable i )
				{
					ListToString( tmpLists, String.Empty, valuePrefix, obj, i, String.Empty, valueSuffix, indentString, sourceCodeMode, verbosity );
				}
				else
				{
					// GetMembers returns public members, inherited and static ones included; only
					// fields and properties pass the filter below.
					foreach( MemberInfo mInfo in obj.GetType( ).GetMembers( ))
					{
						MemberTypes type = mInfo.MemberType;
						if( type != MemberTypes.Property
							&& type != MemberTypes.Field ) continue;


						String lValue			= null;
						Object rValue			= null;
						String typeName			= null;
						Type rType				= null;
						Boolean isDefaultValue	= false;

						if( type == MemberTypes.Field )
						{
							FieldInfo fInfo = ( FieldInfo )mInfo;
							lValue		= fInfo.Name;
							rValue		= fInfo.GetValue( obj );
							rType		= fInfo.FieldType;
						}
						else if( type == MemberTypes.Property )
						{
							PropertyInfo pInfo	= ( PropertyInfo ) mInfo;
							lValue				= pInfo.Name;
							// Indexed properties cannot be read without arguments, so they keep a
							// null value and are then handled like a null member.
							if( pInfo.GetIndexParameters( ).Length == 0 )
							{
								rValue	= pInfo.GetValue( obj, null );
							}
							rType				= pInfo.PropertyType;
						}
							
						typeName						= GetTypeString( rType );

						if( lValue != null )
						{
							// Strings are enumerable but are kept as single values; every other
							// enumerable, arrays included, goes to the list branch.
							if( !( rValue is IEnumerable ) || rValue is String )
							{
								isDefaultValue = verbosity != OutputVerbosity.Everything
													 && IsDefaultValue( rValue, mInfo, verbosity );

								if( !isDefaultValue )
								{
									// The lookup uses the declared member type, so a registered
									// type reached through a member declared as object or as a
									// base type is written as a plain assignment.
									if( _additionalParseTypes.ContainsKey( rType ))
									{
										String additionalTypeIndentString = indentString + "\t";

										if( _additionalParseTypes[ rType ] != null )
										{
											// The parser receives the value, a format of indent
											// plus {0} plus suffix for each line it writes, and
											// the member path, such as my_Foo.Bar. A blank result
											// drops the member.
											String parsedAdditionalType = _additionalParseTypes[ rType ]( rValue, additionalTypeIndentString + "{0}" + valueSuffix, valuePrefix + "." + lValue );

											if( !String.IsNullOrWhiteSpace( parsedAdditionalType ))
											{
												tmpObjects.Append( indentString ).Append( "// Object " ).Append( lValue ).Append( " of type " ).Append( rType ).Append( Environment.NewLine );
												tmpObjects.Append( indentString ).Append( "{" ).Append( Environment.NewLine );
												tmpObjects.Append( parsedAdditionalType );
												tmpObjects.Append( indentString ).Append( "}" ).Append( Environment.NewLine );
											}
										}
										else
										{
											// With no parser registered, the value is expanded
											// recursively one tab deeper. Its header declares my_
											// plus the member name, and in source-code mode its
											// footer assigns that variable back to the parent
											// member.
											MemberToStringInternal( tmpObjects, rValue, sourceCodeMode == true 
																						? GetObjectVariableName( lValue )
																						: String.Empty,
																						valueSuffix,
																						GenerateObjectHeader( indentString, valueSuffix, lValue,
																											  typeName, sourceCodeMode ),
																						GenerateObjectFooter( indentString, valuePrefix, valueSuffix,
																											  lValue, sourceCodeMode ),
																						additionalTypeIndentString, sourceCodeMode, verbosity );
										}
									}
									else
									{
										// Unregistered members that are not enumerable, nested
										// objects included, become one assignment. Source-code
										// mode uses GetValueString, so null prints as <NULL>; text
										// mode uses the value's own ToString, so null leaves
										// nothing after '= '.
										tmpFields.Append( sourceCodeMode == true ? indentString + valuePrefix + "." + lValue + " = " + GetValueString( rValue ) + valueSuffix
																					: String.Format( "{0}{1} = {2}{3}", indentString, lValue, rValue, valueSuffix ) );
									}
								}
							}
							else
							{
								// Enumerable members are always listed and never tested as
								// defaults; in source-code mode their items are named my_ plus the
								// member name plus the index.
								ListToString( tmpLists, lValue, valuePrefix, rValue,
										( rValue is IEnumerable ) ? ( IEnumerable ) rValue : null,
										sourceCodeMode == true ? GetObjectVariableName( lValue )
															   : String.Empty,
										valueSuffix, indentString, sourceCodeMode, verbosity );
							}
						}

						// Becomes true once any member passes the default check, list members
						// included, and works with the buffer lengths below.
						if( !fieldSeperatorAppended && !isDefaultValue )
						{
							fieldSeperatorAppended = true;
						}
					}
				}

				// When every member was omitted nothing is appended, not even the header, so an
				// object holding only default values vanishes from the output.
				if( ( tmpFields.Length > 0 && fieldSeperatorAppended ) ||
					( tmpObjects.Length + tmpLists.Length ) > 0 )
				{
					sb.Append( outputPrefix );
					sb.Append( tmpFields.ToString( ));
					sb.Append( tmpObjects.ToString( ));
					sb.Append( tmpLists.ToString( ));
					sb.Append( outputSuffix );
				}
			}
		}

		/// <summary>
		/// Source-code mode opens a block and declares my_ plus memberName of the given type, ended
		/// by valueSuffix; text mode writes a blank line and an 'Object name of Type type:' title.
		/// </summary>
		private static String GenerateObjectHeader( String indentString, String valueSuffix, String memberName, String typeNameofValue, Boolean sourceCodeMode )
		{
			StringBuilder sb = new StringBuilder( );
			if( sourceCodeMode == true )
			{
				sb.Append( indentString ).Append( "// Object of type " ).AppendLine( typeNameofValue );
				sb.Append( indentString ).AppendLine( "{" );
				sb.Append( "\t" ).Append( indentString ).Append( typeNameofValue ).Append( " " ).Append( GetObjectVariableName( memberName ) ).AppendLine( valueSuffix );
			}
			else
			{
				sb.AppendLine( );
				sb.Append( indentString ).Append( "Object " ).Append( memberName ).Append( " of Type " ).Append( typeNameofValue ).AppendLine( ":" );
			}
			return sb.ToString( );
		}

		/// <summary>
		/// Source-code mode assigns the nested variable to its parent member, for example
		/// '\tmy_Foo.Bar = my_Bar;', and closes the block; text mode adds only a line break.
		/// </summary>
		private static String GenerateObjectFooter( String indentString, String valuePrefix, String valueSuffix, String name, Boolean sourceCodeMode )
		{
			StringBuilder sb = new StringBuilder( );
			if( sourceCodeMode == true )
			{
				sb.AppendLine( );
				sb.Append( "\t" ).Append( indentString ).Append( valuePrefix ).Append( "." ).Append( name ).Append( " = " ).Append( GetObjectVariableName( name ) ).Append( valueSuffix );
				sb.Append( indentString ).AppendLine( "}" );
			}
			else
			{
				sb.AppendLine( );
			}
			return sb.ToString( );
		}

		/// <summary>
		/// Source-code mode opens a block, writes a comment with the item index and declares my_
		/// plus the list name plus the index, the same name that the item footer adds to the list.
		/// </summary>
		private static String GenerateListItemObjectHeader( String name, String indentString, String joinStr, Int32 index, String typeName, Boolean sourceCodeMode )
		{
			StringBuilder sb = new StringBuilder( );
			if( sourceCodeMode == true )
			{
				sb.Append( indentString ).AppendLine( "{" );
				sb.Append( "\t" ).Append( indentString ).Append( "// " ).Append( name ).Append( " Item " ).AppendLine( index.ToString( ));
				sb.Append( "\t" ).Append( indentString ).Append( typeName ).Append( " " ).Append( GetObjectVariableName( name ) ).Append( index ).AppendLine( joinStr );
			}
			else
			{
				sb.Append( indentString ).Append( " " ).Append( name ).Append( " Item #" ).Append( index ).Append( ":" ).AppendLine( joinStr );
			}
			return sb.ToString( );
		}

		/// <summary>
		/// Source-code mode calls AddTail on the parent's list member with the item variable and
		/// closes the block; text mode adds only a line break.
		/// </summary>
		private static String GenerateListItemObjectFooter( String listItemVariableName, String listObjectName, String itemSuffix, String indentString, String parentObjectVariableName, Boolean sourceCodeMode )
		{
			StringBuilder sb = new StringBuilder( );
			if( sourceCodeMode == true )
			{
				sb.AppendLine( );
				sb.Append( "\t" ).Append( indentString ).Append( parentObjectVariableName ).Append( "." ).Append( listObjectName ).Append( ".AddTail(" ).Append( listItemVariableName ).Append( ")" ).Append( itemSuffix );
				sb.Append( indentString ).AppendLine( "}" );
			}
			else
			{
				sb.AppendLine( );
			}
			return sb.ToString( );
		}

		/// <summary>
		/// Every generated variable name comes from here, so headers, footers and assignments use
		/// the same identifier; Foo gives my_Foo.
		/// </summary>
		private static String GetObjectVariableName( String name )
		{
			return "my_" + name;
		}

		/// <summary>
		/// Generic types lose their backtick arity suffix and have their arguments formatted
		/// recursively, so Dictionary`2 of String and List`1 of Int32 becomes Dictionary&lt;String,
		/// List&lt;Int32&gt;&gt;.
		/// </summary>
		private static String GetTypeString( Type type )
		{
			String typeString = String.Empty;

			if( type.IsGenericType )
			{
				Regex rx								= new Regex( @"(.*)`[0-9]+" );
				String genericTypeName					= rx.Match( type.Name ).Groups[ 1 ].Value;
				String genericTypeGenerictNames		= String.Join( ", ", type.GenericTypeArguments.Select( GetTypeString ));
				typeString								= genericTypeName + "<" + genericTypeGenerictNames + ">";
			}
			else
			{
				typeString = type.Name;
			}

			return typeString;
		}

		/// <summary>
		/// Null becomes &lt;NULL&gt;, booleans lower-case true or false, and strings are wrapped in
		/// double quotes. Other values use invariant-culture text, so 1.5 stays 1.5 whatever the
		/// current culture.
		/// </summary>
		private static String GetValueString( Object value )
		{
			String retVal = String.Empty;

			if( value == null )
			{
				retVal = "<NULL>";
			}
			else if( value is Boolean )
			{
				retVal = Convert.ToString( value, CultureInfo.InvariantCulture ).ToLower( );
			}
			else if( value is String )
			{
				retVal = String.Format( "\"{0}\"", value );
			}
			else
			{
				retVal = Convert.ToString( value, CultureInfo.InvariantCulture );
			}

			return retVal;
		}

		/// <summary>
		/// Returns true when the member is to be left out. A per-name override wins first, then
		/// null values follow OmitNullValues, then values of registered runtime types are always
		/// kept. Only after that are the ignore and default rules applied.
		/// </summary>
		private static Boolean IsDefaultValue( Object obj, MemberInfo memberInfo, OutputVerbosity verbosity )
		{
			Boolean retVal = true;

			if( _propertyOutputOverrides.ContainsKey( memberInfo.Name ))
			{
				retVal = !_propertyOutputOverrides[ memberInfo.Name ];
			}
			else if( obj == null )
			{
				retVal = ( verbosity & OutputVerbosity.OmitNullValues ) != 0;
			}
			else
			{
				Type objType = obj.GetType( );

				if( _additionalParseTypes.ContainsKey( objType ))
				{
					retVal = false;
				}
				else
				{
					Object localObjDefaultValue = null;
					Object globalObjDefaultValue = null;

					// The attribute is matched by simple type name, and its first constructor
					// argument serves as the member's declared default.
					if( memberInfo?.CustomAttributes?.FirstOrDefault( attr => attr.AttributeType.Name.Equals( "DefaultValueAttribute" )) is CustomAttributeData localAttrInfo
						&& localAttrInfo.ConstructorArguments.Count > 0 )
					{
						localObjDefaultValue = localAttrInfo.ConstructorArguments[ 0 ].Value;
					}

					// A SiCIgnoreValue attribute on the value's runtime type gives a value that is
					// treated as an ignore value for that type.
					if( objType?.CustomAttributes?.FirstOrDefault( attr => attr.AttributeType.Name.Equals( "SiCIgnoreValueAttribute" )) is CustomAttributeData glocalAttrInfo
						&& glocalAttrInfo.ConstructorArguments.Count > 0 )
					{
						globalObjDefaultValue = glocalAttrInfo.ConstructorArguments[ 0 ].Value;
					}

					// With no declared default, each call builds a new instance of the declaring
					// type through its public parameterless constructor and reads the member's
					// starting value. Abstract types, or types without such a constructor, leave
					// the default null, which no non-null value equals.
					if( localObjDefaultValue == null && memberInfo != null )
					{
						Object declaringTypeInstance = null;

						if( !memberInfo.DeclaringType.IsAbstract && memberInfo.DeclaringType.GetConstructor( Type.EmptyTypes ) != null )
						{
							declaringTypeInstance = Activator.CreateInstance( memberInfo.DeclaringType );
						}

						if( declaringTypeInstance != null )
						{
							if( MemberTypes.Field.Equals( memberInfo.MemberType ))
							{
								localObjDefaultValue = ((FieldInfo)memberInfo ).GetValue( declaringTypeInstance );
							}
							else if( MemberTypes.Property.Equals( memberInfo.MemberType ))
							{
								localObjDefaultValue = ((PropertyInfo)memberInfo ).GetValue( declaringTypeInstance );
							}
						}
					}

					// For example, a value whose text is 'DoNotIgnore' contains 'ignore' once
					// lower-cased, so it is dropped when OmitIgnoreValues is set.
					Boolean isIgnoreValue	= ( verbosity & OutputVerbosity.OmitIgnoreValues ) != 0 && ( obj.ToString( ).ToLower( ).Contains( "ignore" ) || _ignoreString.Equals( obj.ToString( ))	|| obj.Equals( globalObjDefaultValue ));
					// Equals on boxed values also compares types, so an Int32 attribute argument
					// does not match an Int64 or Double member value.
					Boolean isDefaultValue	= ( verbosity & OutputVerbosity.OmitDefaultValues ) != 0 && obj.Equals( localObjDefaultValue );

					// Each type-specific flag adds one more case of the same comparison with the
					// member default, and any single true test omits the value.
					if( objType?.IsValueType == true )
					{
						Boolean isSpecificDefaultValue	= ( verbosity & OutputVerbosity.OmitEnumDefault ) != 0 && objType.IsEnum && obj.Equals( localObjDefaultValue );
						Boolean isBooleanDefaultValue	= ( verbosity & OutputVerbosity.OmitBooleanDefault ) != 0 && obj is bool && obj.Equals( localObjDefaultValue );
						Boolean isNumericDefaultValue	= ( verbosity & OutputVerbosity.OmitNumericDefault ) != 0 && IsNumeric( objType ) && obj.Equals( localObjDefaultValue );
						retVal							= isNumericDefaultValue || isIgnoreValue || isBooleanDefaultValue || isSpecificDefaultValue || isDefaultValue;
					}
					else if( obj is String )
					{
						// Only the empty string can qualify here, because null values were handled
						// earlier.
						Boolean isSpecificDefaultValue	= ( verbosity & OutputVerbosity.OmitEmptyStrings ) != 0 && obj is String str && String.IsNullOrEmpty( str );
						retVal							= isSpecificDefaultValue || isDefaultValue || isIgnoreValue;
					}
					else
					{
						retVal							= isDefaultValue || isIgnoreValue;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Enums are excluded even though their type code is that of their underlying integer, and
		/// Nullable types are judged by their inner type. Char and Boolean do not count as numeric.
		/// </summary>
		private static Boolean IsNumeric( Type type )
		{
			// A numeric type is a value type.
			type = GetNonNullableType( type );

			if( !type.IsEnum )
			{
				switch( Type.GetTypeCode( type ))
				{
					case TypeCode.Byte:
					case TypeCode.SByte:
					case TypeCode.UInt16:
					case TypeCode.Int16:
					case TypeCode.UInt32:
					case TypeCode.Int32:
					case TypeCode.UInt64:
					case TypeCode.Int64:
					case TypeCode.Single:
					case TypeCode.Double:
					case TypeCode.Decimal:
						return true;
				}
			}

			return false;
		}

		private static Type GetNonNullableType( Type type )
		{
			return IsNullableType( type ) ? type.GetGenericArguments( )[ 0 ] : type;
		}

		private static Boolean IsNullableType( Type type )
		{
			return type.IsGenericType && type.GetGenericTypeDefinition( ) == typeof( Nullable<> );
		}

		/// <summary>
		/// Maps each type to expand, rather than print through ToString, to an optional custom
		/// parser; a null entry means recursive expansion.
		/// </summary>
		private static readonly Dictionary<Type, Func<Object, String, String, String>>	_additionalParseTypes		= new Dictionary<Type, Func<Object, String, String, String>>( );
		
		/// <summary>
		/// Will ignore any object instance that equals what's defined here
		/// or any attributes that contain a SiCIgnoreValue attribute.
		/// </summary>
		private static String													_ignoreString				= String.Empty;
		/// <summary>
		/// Keyed by member name: true always prints the member and false always omits it.
		/// </summary>
		private static readonly Dictionary<String, Boolean>						_propertyOutputOverrides	= new Dictionary<String, Boolean>( );
	}
}
