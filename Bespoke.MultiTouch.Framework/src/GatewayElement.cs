/*
 * Holds the address, port and transmission type of the "gateway" configuration element, reading
 * them from that element's XML attributes and writing them back as the same three attributes.
 * ParseConfig passes each read the same value that Clear assigns, so the values used when an
 * attribute is not given and the reset values match.
 */
#region Using Directives

using System.Net;
using System.Xml;

using Bespoke.Common;
using Bespoke.Common.Net;
using Bespoke.MultiTouch.Framework.Gateway.Osc;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public class GatewayElement
    {
        public const string ELEMENT_NAME = "gateway";

        private const string IP_ADDRESS_ATTRIBUTE = "ipAddress";
        private const string PORT_ATTRIBUTE = "port";
        private const string TRANSMISSION_TYPE_ATTRIBUTE = "transmissionType";

        private IPAddress mIPAddress;
        private int mPort;
        private TransmissionType mTransmissionType;

        public IPAddress IPAddress
        {
            get { return this.mIPAddress; }
            set { this.mIPAddress = value; }
        }

        public int Port
        {
            get { return this.mPort; }
            set { this.mPort = value; }
        }

        public TransmissionType TransmissionType
        {
            get { return this.mTransmissionType; }
            set { this.mTransmissionType = value; }
        }

        public GatewayElement(XmlNode configNode)
        {
            this.ParseConfig(configNode);
        }

        /// <summary>
        /// Copies the three fields one by one; IPAddress is a class, so both objects then refer to
        /// the same address instance.
        /// </summary>
        public GatewayElement(GatewayElement other)
        {
            this.mIPAddress = other.mIPAddress;
            this.mPort = other.mPort;
            this.mTransmissionType = other.mTransmissionType;
        }

        /// <summary>
        /// Resets to the loopback address, the transmitter's default port and local broadcast.
        /// </summary>
        public void Clear()
        {
            this.mIPAddress = IPAddress.Loopback;
            this.mPort = Transmitter.DefaultTransmissionPort;
            this.mTransmissionType = TransmissionType.LocalBroadcast;
        }

        /// <summary>
        /// Each value is written with ToString, giving one empty "gateway" element that carries
        /// three attributes.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_NAME);
            writer.WriteAttributeString(GatewayElement.IP_ADDRESS_ATTRIBUTE, this.mIPAddress.ToString());
            writer.WriteAttributeString(GatewayElement.PORT_ATTRIBUTE, this.mPort.ToString());
            writer.WriteAttributeString(GatewayElement.TRANSMISSION_TYPE_ATTRIBUTE, this.mTransmissionType.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// If any read throws, Clear resets all three fields so none keeps a half-parsed value, and
        /// the exception is rethrown, so the constructor fails as well.
        /// </summary>
        private void ParseConfig(XmlNode configNode)
        {
            try
            {
                this.mIPAddress = XmlHelper.GetAttribute<IPAddress>(configNode, IP_ADDRESS_ATTRIBUTE, false, IPAddress.Loopback);
                this.mPort = XmlHelper.GetAttribute(configNode, PORT_ATTRIBUTE, false, Transmitter.DefaultTransmissionPort);
                this.mTransmissionType = XmlHelper.GetAttribute(configNode, TRANSMISSION_TYPE_ATTRIBUTE, false, TransmissionType.LocalBroadcast);
            }
            catch
            {
                this.Clear();
                throw;
            }
        }
    }
}
