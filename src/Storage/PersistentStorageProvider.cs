/*
 * Saves objects as XML text in files in the application's isolated storage and reads them back.
 * SaveSerializedObject serializes by the object's runtime type and overwrites the named file.
 * ReadSerializedObject loads the text and deserializes it, returning null for a missing file or
 * bad data; callers such as LevelManager and Settings treat null as nothing stored.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Labyrinth.Storage
{
		public class PersistentStorageProvider
		{

				public static string Serialize(Type t, object obj)
				{
						XmlSerializer serializer = new XmlSerializer(t);
						StringBuilder builder = new StringBuilder();
						// An XmlWriter over a StringBuilder declares UTF-16, which matches the
						// Encoding.Unicode bytes Deserialize reads.
						XmlWriter writer = XmlWriter.Create(builder);
						serializer.Serialize(writer, obj);
						return builder.ToString();
				}

				public static object Deserialize(Type t, string data)
				{
						if (data == null)
						{
								return null;
						}
						MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(data));

						XmlSerializer serializer = new XmlSerializer(t);

						// Malformed or mismatched XML returns null instead of throwing.
						try
						{
								return serializer.Deserialize(stream);
						}
						catch (Exception)
						{
						}

						return null;
				}

				public static object ReadSerializedObject(string filename, Type t)
				{
						// Any failure, such as a missing file, becomes null.
						try
						{
								string data = LoadData(filename);
								return Deserialize(t, data);
						}
						catch (Exception)
						{
								return null;
						}
				}

				public static void SaveSerializedObject(object data, string filename)
				{
						// Data must not be null, because GetType is called on it.
						string serializedData = Serialize(data.GetType(), data);
						SaveData(serializedData, filename);
				}

				static void SaveData(string data, string fileName)
				{
						using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
						{
								// FileMode.Create replaces any existing file of that name.
								using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, storage))
								{
										using (StreamWriter writer = new StreamWriter(isoStream))
										{
												writer.Write(data);
												writer.Close();
										}
								}
						}
				}

				static string LoadData(string fileName)
				{
						string result = string.Empty;

						using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
						{
								IsolatedStorageFileStream isoStream = storage.OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

								using (StreamReader reader = new StreamReader(isoStream))
								{
										string temp = string.Empty;
										// Lines are joined without their line breaks.
										while ((temp = reader.ReadLine()) != null)
										{
												result += temp;
										}
										reader.Close();
								}
						}
						return result;
				}

		}
}
