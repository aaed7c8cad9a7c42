/*
 * Holds one name/value string pair, the item type of ExtendedPropertyCollection.
 */
namespace Bible.Data.Common
{
	public class ExtendedProperty
	{
		public string Name { get; set; }
		public string Value { get; set; }
		
		public ExtendedProperty()
		{

		}
		public ExtendedProperty(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}
}
