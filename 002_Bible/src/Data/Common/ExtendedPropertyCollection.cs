/*
 * Keeps an ordered list of name/value properties and converts it to and from one string of
 * name:value| pairs. ParsePropertyString appends parsed pairs to the existing entries, and
 * GetPropertyStringValue writes all entries back in order. Name lookups are case-sensitive exact
 * matches, and duplicate names are allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Bible.Data.Common
{
	public class ExtendedPropertyCollection : IEnumerable<ExtendedProperty>
	{
		private Collection<ExtendedProperty> _internalCollection = new Collection<ExtendedProperty>();
		
		public void ParsePropertyString( string propertyString )
		{
			if( !string.IsNullOrEmpty( propertyString ) )
			{
				// Both separators split alike: "a:1|b:2|" yields a,1,b,2 plus an empty trailing
				// item, which the loop drops as unpaired. A name or value holding ':' or '|'
				// misaligns the pairs.
				var items = propertyString.Split( new[] { ':', '|' } );
				if( items.Count() > 0 )
				{
					var endPoint = items.Count();
					for( int ix = 0; ix + 1 < endPoint; ix += 2 )
					{
						this.Add( items[ix], items[ix + 1] );
					}
				}
			}
		}

		public string this[string name]
		{
			get
			{
				var prop = GetProperty( name );
				if( prop == null )
				{
					throw new ArgumentException( string.Format( "Item with name {0} does not exist", name ) );
				}

				return prop.Value;
			}
			set
			{
				var prop = GetProperty( name );
				if( prop == null )
				{
					throw new ArgumentException( string.Format( "Item with name {0} does not exist", name ) );
				}

				prop.Value = value;
			}
		}
		
		public string GetPropertyStringValue()
		{
			var sb = new StringBuilder();
			foreach( var item in this )
			{
				sb.AppendFormat( "{0}:{1}|", item.Name, item.Value );
			}
			return sb.ToString();
		}

		private ExtendedProperty GetProperty( string name )
		{
			// Only the first of any duplicate names is read or set by the indexer.
			return this.FirstOrDefault( p => p.Name.Equals( name ) );
		}

		public void Add( string name, string value )
		{
			_internalCollection.Add( new ExtendedProperty(name, value) );
		}

		public bool Remove( string name )
		{
			var prop = _internalCollection.FirstOrDefault( i => i.Name.Equals(name) );

			return ( prop != null ) && _internalCollection.Remove(prop);
		}

		public bool Contains( string name )
		{
			var prop = _internalCollection.FirstOrDefault( i => i.Name.Equals(name) );

			return (prop != null);
		}

		public IEnumerator<ExtendedProperty> GetEnumerator()
		{
			return _internalCollection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _internalCollection.GetEnumerator();
		}
	}
}
