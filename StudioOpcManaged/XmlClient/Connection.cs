/*
 * Maps one named server connection to XML for XmlSerializer; every value is a string, and
 * ServerUrl, having no attribute, is written as an element of that name.
 */
using System.Xml.Serialization;


namespace StudioOpcManaged.XmlClient
{
    public class Connection
    {
        private string _serverUrl;
        public string ServerUrl
        {
            get { return _serverUrl; }
            set {_serverUrl=value;}
        }

        /// <summary>
        /// Written as an attribute, not a child element; GetOpcConfig and DeleteServer look
        /// connections up by it.
        /// </summary>
        [XmlAttribute("ConnectionName")]
        public string ConnectionName { get; set; }

        [XmlElement("HostName")]
        public string HostName { get; set; }

        [XmlElement("Spectification")]
        public string Spectification { get; set; }

        [XmlElement("ServerName")]
        public string ServerName { get; set; }

        [XmlElement("UserName")]
        public string UserName { get; set; }

        [XmlElement("PassWord")]
        public string PassWord { get; set; }

        [XmlElement("SubscriptionPingRate")]
        public string SubscriptionPingRate { get; set; }

        [XmlElement("SubscriptionTimeOut")]
        public string SubscriptionTimeOut { get; set; }

    }
}
