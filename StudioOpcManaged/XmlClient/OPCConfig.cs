using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;


namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// Reads and rewrites the saved connection list kept in OPCXMLCONFIG.xml under the application
    /// path.
    /// </summary>
    public class OpcConfig
    {
        /// <summary>
        /// Get  Server Connection Settings and return Object Of type Connection
        /// </summary>
        /// <param name="path"> Current Application Path</param>
        /// <param name="servername">Name of Connection to select</param>
        /// <returns> Connection; an unknown name throws ArgumentException </returns>
        public Connection GetOpcConfig(string path, string servername)
        {
            Connection cn = new Connection();
            // The path is joined without a separator, so it must already end in one, e.g.
            // "C:\App\" gives "C:\App\OPCXMLCONFIG.xml".
            string filePath = path + "OPCXMLCONFIG.xml";
            XmlSerializer xs = new XmlSerializer(typeof(List<Connection>));
            List<Connection> ncon;
            using (TextReader R = new StreamReader(filePath))
            {
                ncon = (List<Connection>)xs.Deserialize(R);
            }
            Connection nCon = ncon.Where(cn1 => cn1.ConnectionName == servername).FirstOrDefault();
            if (nCon == null)
            {
                throw new ArgumentException(string.Format(Strings.ConnectionNotFound, servername));
            }
            // Local hosts and names already given as http URLs are used as they are; otherwise the
            // URL is built from host and server, e.g. host "plc1" and server "Srv" give
            // "//plc1/Srv".
            if (nCon.HostName == "localhost" || nCon.ServerName.StartsWith("http://"))
            {
                nCon.ServerUrl = nCon.ServerName;
            }
            else
            {
                nCon.ServerUrl = "//" + nCon.HostName + "/" + nCon.ServerName;
            }
            return nCon;
        }
        /// <summary>
        /// Get all Connections from the XML File
        /// </summary>
        /// <param name="path"> Current Application Path</param>
        /// <returns> String containing Names separated by \t </returns>
        public string GetServerlistfromfile(string path)
        {
            // This starts as null, so with no saved connections the method returns null rather
            // than an empty string.
            string context = null;
            string filePath = path + "OPCXMLCONFIG.xml";
            XmlSerializer xs = new XmlSerializer(typeof(List<Connection>));
            List<Connection> ncon;
            using (TextReader R = new StreamReader(filePath))
            {
                ncon = (List<Connection>)xs.Deserialize(R);
            }
            List<Connection> nCon = ncon.Select(cn => cn).ToList<Connection>();
            foreach (Connection cn in nCon)
            {
                // Every name, the last one included, is followed by a tab, e.g. "A\tB\t".
                context += cn.ConnectionName;
                context += '\t';
            }
            return context;
        }
        /// <summary>
        ///  Delete Selected Connection from the Configuration File
        /// </summary>
        /// <param name="path"> Current Application Path</param>
        /// <param name="server"> Server Name to be deleted</param>
        /// <returns></returns>
        public bool DeleteServer(string path, string server)
        {
            // Ask for confirmation
            if (MessageBox.Show(string.Format(Strings.ServerDelete,server),"StudioOpc", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                string filePath = path + "OPCXMLCONFIG.xml";
                XmlSerializer xs = new XmlSerializer(typeof(List<Connection>));
                List<Connection> ncon;
                using (TextReader R = new StreamReader(filePath))
                {
                    ncon = (List<Connection>)xs.Deserialize(R);
                }
                List<Connection> nCon = ncon.Select(cn => cn).ToList<Connection>();
                // Get selected connection object
                Connection Updatecon = (ncon.Where(cn => cn.ConnectionName == server)).FirstOrDefault();
                // If no entry has that name, Remove leaves the list unchanged, and the file is
                // still rewritten.
                ncon.Remove(Updatecon);
                // StreamWriter overwrites the file, so the whole remaining list is written back.
                TextWriter W = new StreamWriter(filePath);
                xs.Serialize(W, ncon);
                W.Close();
                return true;
            }
            else { return false; }
            }
    }
}
