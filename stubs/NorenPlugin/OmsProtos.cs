// Stand-in for the terminal's message types (OmsProtos): protobuf-net contracts with the fields
// the plug-ins read and write.
using System.Collections.Generic;
using ProtoBuf;

namespace OmsProtos
{
    /// <summary>
    /// Keeps the unknown fields of a message, as every terminal message does.
    /// </summary>
    public abstract class ProtoMessage : IExtensible
    {
        IExtension extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionData, createIfMissing);
        }
    }

    [ProtoContract]
    public class KeyFields : ProtoMessage
    {
        [ProtoMember(1)] public List<string> Keys { get; } = new List<string>();
    }

    /// <summary>
    /// One bar of the time-price history: prices are scaled integers, times Unix seconds.
    /// </summary>
    [ProtoContract]
    public class TimepriceParams : ProtoMessage
    {
        [ProtoMember(1)] public string ExchSeg { get; set; }
        [ProtoMember(2)] public string Token { get; set; }
        [ProtoMember(3)] public string IntervalMinute { get; set; }
        [ProtoMember(4)] public ulong EvleriaTimeStamp { get; set; }
        [ProtoMember(5)] public ulong EvleriaNsecs { get; set; }
        [ProtoMember(6)] public long OpenRate { get; set; }
        [ProtoMember(7)] public long HighRate { get; set; }
        [ProtoMember(8)] public long LowRate { get; set; }
        [ProtoMember(9)] public long CloseRate { get; set; }
        [ProtoMember(10)] public long VwapValue { get; set; }
        [ProtoMember(11)] public long DifferentialVolume { get; set; }
        [ProtoMember(12)] public long CumulativeVolume { get; set; }
        [ProtoMember(13)] public long DifferentialOi { get; set; }
        [ProtoMember(14)] public long CumulativeOi { get; set; }
    }

    [ProtoContract]
    public class GetScripInfo : ProtoMessage
    {
        [ProtoMember(1)] public string ExchSeg { get; set; }
        [ProtoMember(2)] public string Token { get; set; }
    }

    [ProtoContract]
    public class Scripdetails : ProtoMessage { }

    [ProtoContract]
    public class Scripupdate : ProtoMessage
    {
        [ProtoMember(1)] public int PricePrecision { get; set; }
        [ProtoMember(2)] public int Multiplier { get; set; }
        [ProtoMember(3)] public int PriceMultiplier { get; set; }
    }
}
