using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Text;
using System.Security;
using System.Diagnostics;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Dieser Serializer arbeitet mit benannten Objekten.
	/// Der sender muß dafür eine public-Property 'Name' vom Typ string besitzen.
	/// Das Objekt, welches dann gelesen oder geschrieben wird, und per 'sender'
	/// referenziert wird, wird immer in eine Datei geschrieben, deren 
	/// Name sich aus dem Namen der 'sender'-Property und dem Type-Namen (Name-Property)
	/// des Datenobjektes zusammensetzt.
	/// </summary>
	public class NamedObjectSerializer
	{
		#region public interface.
		/// <summary>
		/// Erstellt den Serialisierer.
		/// </summary>
		public NamedObjectSerializer()
		{
		}

		/// <summary>
		/// Serialisiert ein Objekt.
		/// </summary>
		/// <param name="sender">Referenz auf einen Objekt, auf welches sich das Datenobjekt bezieht.</param>
		/// <param name="data">Datenobjekt, das mit der Property 'sender.Name' beim Auslesen des serialisierten Objektes wiedererhalten bleibt.</param>
		public void Serialize(object sender, object data)
		{
			// Only data is checked; a null sender fails later, inside GenerateFileName.
			CheckArgumentNull(data);
			// The file name comes from the sender's Name and the data type's short name, so two
			// types with the same short name in different namespaces share one file.
			string filename = GenerateFileName(sender, data.GetType());
			SerializeToFile(filename, data);
			return;
		}

		/// <summary>
		/// Prüft ein Argument auf null
		/// </summary>
		/// <param name="argument">Zu prüfender Wert</param>
		/// <exception cref="ArgumentNullException"></exception>
		private static void CheckArgumentNull(object argument)
		{
			if (null == argument)
				throw new ArgumentNullException();
		}

		/// <summary>
		/// Schreibt das Objekt in eine Datei.
		/// </summary>
		/// <param name="name">Name der Datei</param>
		/// <param name="obj">Das zu serialisierende Objekt</param>
		private static void SerializeToFile(string name, object obj)
		{
			// StreamWriter creates the file or overwrites it; it does not append.
			using (TextWriter w = new StreamWriter(name))
			{
				XmlSerializer serializer = new XmlSerializer(obj.GetType());
				serializer.Serialize(w, obj);
			}
		}

		/// <summary>
		/// Liest ein Objekt aus einer Datei.
		/// </summary>
		/// <param name="name">Datei, aus der das Objekt gelesen werden soll.</param>
		/// <param name="dataType">Typ des zu erzeugenden Objektes</param>
		/// <returns>Das deserialisierte Objekt</returns>
		private static object DeserializeFromFile(string name, Type dataType)
		{
			try
			{
				// A missing file is treated as "no saved settings" rather than as an error; the
				// caller then falls back to a fresh instance.
				if (!File.Exists(name))
					return null;

				using (FileStream m = new FileStream(name, FileMode.Open, FileAccess.Read))
				{
					XmlSerializer s = new XmlSerializer(dataType);
					// A malformed file makes Deserialize throw InvalidOperationException, which
					// none of the catches below handle, so it reaches the caller.
					return s.Deserialize(m);
				}
			}
			catch (FileNotFoundException)
			{
				return null;
			}
			catch (IOException e)
			{
				// I/O, access and security failures raise a trace failure and then still return
				// null, so the caller quietly gets default settings.
				Trace.Fail(e.ToString());
				return null;
			}
			catch (UnauthorizedAccessException e)
			{
				Trace.Fail(e.ToString());
				return null;
			}
			catch (SecurityException e)
			{
				Trace.Fail(e.ToString());
				return null;
			}
		}

		/// <summary>
		/// Liest den Namens-Wert des Objektes, z.B. einen Axis oder einen Jerk.
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		private static string ReadNameProperty(object sender)
		{
			Type senderType = sender.GetType();
			// Only a public property named Name of type string is found; a Name with any other
			// type counts as missing.
			PropertyInfo nameProperty = senderType.GetProperty("Name", typeof(string));
			if (null == nameProperty)
				throw new ArgumentException(SenderErrorDBKey.MissingNameProperty.ToString(), "sender");
			if (!nameProperty.CanRead)
				throw new ArgumentException(SenderErrorDBKey.InvalidNameProperty.ToString(), "sender");

			// The enum member names serve as the exception messages, so each failure case has its
			// own text.
			string result = (string)nameProperty.GetValue(sender, null);
			if (null == result)
				throw new ArgumentException(SenderErrorDBKey.NullNameProperty.ToString(), "sender");	 
			// Surrounding whitespace is dropped, so " A " and "A" map to the same file, and a name
			// made only of blanks is rejected as empty.
			result = result.Trim();
			if (result.Length == 0)
				throw new ArgumentException(SenderErrorDBKey.EmptyNameProperty.ToString(), "sender");	 
				
			return result;
		}

		/// <summary>
		/// Liest ein Objekt aus einer Datei.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="dataType">Typ des zu erzeugenden Objektes (entspricht der GenerateFileName-Methode).</param>
		/// <returns>Das deserialisierte Objekt</returns>
		public object Deserialize(object sender, Type dataType)
		{
			// Reading and writing build the name the same way, so only the sender's Name and the
			// type name decide which file is read.
			object result = DeserializeFromFile(GenerateFileName(sender, dataType), dataType);
			if (null == result)
				return dataType.Assembly.CreateInstance(dataType.FullName);
			return result;
		}
		#endregion

		#region internals

		/// <summary>
		/// Generiert den Dateinamen.
		/// Er setzt sich aus dem Verzeichnis in welchem die Main-Assemly liegt, dem Instanz-Namen,
		/// Objekttyp und der Endung zusammen.
		/// Die generierte Datei wird immer gelesen bzw. geschreiben, wenn das Objekt mit dem 'Sender' und 
		/// dem 'DataType' identifiziert wird.
		/// </summary>
		/// <remarks>
		/// Die eindeutige Bezeichnung des benannten Obejktes 'sender' erfolgt über das Verzeichnis, 
		/// den der Assembly und des verzeichnisses, indem die 'setup-Datei' gelesen und geschrieben wird.
		/// </remarks>
		/// <param name="sender">Das zu serialisiert Objekt identifizierende benannte Objekt</param>
		/// <param name="DataType">Typ des zu serialisierenden Objektes</param>
		/// <returns>Der Dateiname.</returns>
		internal string GenerateFileName(object sender, Type DataType) 
		{
			StringBuilder sb = new StringBuilder();

			// Directory
			sb.Append(GenerateBaseFileName(sender));

			// Name of Instance
			sb.Append('.');
			sb.Append(ReadNameProperty(sender));

			// DataType
			sb.Append('.');
			sb.Append(DataType.Name);
		
			// Standard extension
			sb.Append('.');
			sb.Append("cfg");

			// Clear the path
			string fileName = sb.ToString();
			// CodeBase is a URI. The text up to and including the first "///" is removed to leave
			// a local path; idx > 0 leaves alone a name that starts with "///" or has none.
			int idx = fileName.IndexOf("///");
			if( idx > 0)
				fileName = fileName.Substring( idx + "///".Length);
			return fileName;
		}

		/// <summary>
		/// Generiert den Dateinamen-Anteil, welcher den Datenablage-Ort angibt.
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		protected virtual string GenerateBaseFileName(object sender) 
		{
			// This is the assembly of the sender's type, not of the plug-in, so the settings file
			// sits next to the assembly that defines the sender.
			return sender.GetType().Assembly.CodeBase;
		}
		#endregion

		/// <summary>
		/// Only the member names are used, as exception messages.
		/// </summary>
		enum SenderErrorDBKey
		{
			MissingNameProperty,
			InvalidNameProperty,
			EmptyNameProperty,
			NullNameProperty
		}
	}
}
