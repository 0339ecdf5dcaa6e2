/*
 * How a sender reaches its receivers.
 */
namespace Bespoke.Common.Net
{
    /// <summary>
    /// The ways data is transmitted between a sender and its receivers.
    /// </summary>
    public enum TransmissionType
    {
        /// <summary>Sent to this machine only.</summary>
        Local,

        /// <summary>Broadcast on this machine's subnet and sent to this machine.</summary>
        LocalBroadcast,

        /// <summary>Broadcast on the subnet.</summary>
        Broadcast,

        /// <summary>Sent to a multicast group.</summary>
        Multicast,

        /// <summary>Sent to each receiver that subscribed.</summary>
        Subscribe,

        /// <summary>Received from any of the above.</summary>
        Both
    }
}
