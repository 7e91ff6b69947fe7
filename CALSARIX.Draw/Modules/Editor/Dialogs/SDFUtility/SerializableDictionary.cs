/*
 * A Dictionary that can write itself to XML and read itself back. Each entry is stored as
 * item/key/value elements, and the key and value are written by the standard XmlSerializer for
 * their types. When one entry fails to read, a message box is shown and the reader moves on to the
 * next item, so the other entries still load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	public class SerializableDictionary<TKey, TValue>
		: Dictionary<TKey, TValue>, IXmlSerializable
	{
		#region IXmlSerializable Members
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			// No schema is provided; XmlSerializer only needs the read and write methods.
			return null;
		}
		public void ReadXml(System.Xml.XmlReader reader)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			// An empty element such as <dict/> has no end tag, so after moving past it there is
			// nothing more to read.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();

			if (wasEmpty)
				return;

			// Reads items until the closing tag of the dictionary. A duplicate key makes Add
			// throw, and that item is skipped as well.
			while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				int itemDepth = reader.Depth;
				try
				{
					reader.ReadStartElement("item");

					reader.ReadStartElement("key");
					TKey key = (TKey)keySerializer.Deserialize(reader);
					reader.ReadEndElement();
					reader.ReadStartElement("value");
					TValue value = (TValue)valueSerializer.Deserialize(reader);
					reader.ReadEndElement();

					this.Add(key, value);

					reader.ReadEndElement();
					reader.MoveToContent();
				}
				catch (Exception ex)
				{
					MessageBox.Show("ReadXML Error: " + ex.Message, "SDF Utility...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Moving past the broken item keeps the next pass of the loop from reading the
					// same position again.
					SkipItem(reader, itemDepth);
				}
			}

			reader.ReadEndElement();



		}
		/// <summary>
		/// The same as ReadXml, except that it first enters the named child element before reading
		/// the items.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader, string startElement)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();

			if (wasEmpty)
				return;

			if (!string.IsNullOrEmpty(startElement))
			{
				reader.ReadStartElement(startElement);
				reader.MoveToContent();
			}

			while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				int itemDepth = reader.Depth;
				try
				{
					reader.ReadStartElement("item");

					reader.ReadStartElement("key");
					TKey key = (TKey)keySerializer.Deserialize(reader);
					reader.ReadEndElement();
					reader.ReadStartElement("value");
					TValue value = (TValue)valueSerializer.Deserialize(reader);
					reader.ReadEndElement();

					this.Add(key, value);

					reader.ReadEndElement();
					reader.MoveToContent();
				}
				catch (Exception ex)
				{
					MessageBox.Show("ReadXML Error: " + ex.Message, "SDF Utility...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// An error whose message starts with 'None' stops reading items. Any other
					// error moves past the failed item and the loop goes on with the next one.
					if (ex.Message.StartsWith("'None'"))
					{
						break;
					}
					SkipItem(reader, itemDepth);
				}
			}

			reader.ReadEndElement();



		}

		/// <summary>
		/// Moves the reader past the item that started at the given depth.
		/// </summary>
		private static void SkipItem(System.Xml.XmlReader reader, int itemDepth)
		{
			// Reads up to the item's own level, then moves past its end tag or skips its whole
			// element, so the reader ends up on the next item.
			while (reader.Depth > itemDepth && reader.Read()) { }
			if (reader.Depth == itemDepth && reader.NodeType == System.Xml.XmlNodeType.EndElement)
				reader.Read();
			else if (reader.Depth == itemDepth)
				reader.Skip();
			reader.MoveToContent();
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			// Writes entries in the dictionary's own order; a failure shows a message box, which
			// can leave a partly written item in the output.
			foreach (TKey key in this.Keys)
			{
				try
				{
					writer.WriteStartElement("item");

					writer.WriteStartElement("key");
					keySerializer.Serialize(writer, key);
					writer.WriteEndElement();

					writer.WriteStartElement("value");
					TValue value = this[key];
					valueSerializer.Serialize(writer, value);
					writer.WriteEndElement();

					writer.WriteEndElement();
				}
				catch (Exception ex)
				{
					MessageBox.Show("WriteXML Error: " + ex.Message, "SDF Utility...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		#endregion
	}
}
