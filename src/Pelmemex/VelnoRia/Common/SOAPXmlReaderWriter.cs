/*
 * Saves an object graph to a file with the SOAP formatter and loads it back. A serialization error
 * is shown in a message box, after which ReadXmlFile returns null and WriteXmlFile returns false.
 * Other exceptions, such as a missing file when opening, reach the caller.
 */
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;


namespace Pelmemex.VelnoRia.Common
{
	public class SOAPXmlReaderWriter
	{


		static public object ReadXmlFile(object objReturned, string strFileName)
		{
			Stream fromStream = new FileStream(strFileName, FileMode.Open);

			SoapFormatter soapfrmtr = new SoapFormatter();

			// read the file
			try
			{
				return soapfrmtr.Deserialize(fromStream);
			}

			catch (SerializationException sException)
			{
				string strError = "Error to retrieve " + strFileName + " \nException: " + sException.Message;
				MessageBox.Show(strError);
			}

			finally
			{
				// Runs on every path, so the file handle is released even after the message box.
				fromStream.Close();
			}

			return null;

		}

		static public bool WriteXmlFile(object objSaved, string strFileName)
		{
			Stream toStream = new FileStream(strFileName, FileMode.Create);

			SoapFormatter soapfrmtr = new SoapFormatter();

			try
			{
				soapfrmtr.Serialize(toStream, objSaved);

			}
			catch (SerializationException sException)
			{
				string strError = "Error to Write " + strFileName + " \nException: " + sException.Message;
				MessageBox.Show(strError);
				return false;
			}
			finally
			{
				toStream.Close();
			}
			return true;
		}
	}
}
