/*
 * Sends a benchmark event of the nested Type to GameBenchmarkService, together with an error int.
 * The benchmark_type field defaults to none, the enum's zero value, so StartMission, MissionEnd or
 * BuyItem must be set explicitly.
 */
using Cyterix;

public class BenchmarkRequest: CyterixMessageObject
{
    public enum Type
    {
        none,
        StartMission,
        MissionEnd,
        BuyItem
    }

    public Type benchmark_type;
    public int error;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BENCHMARK);
    }	
	
    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.GameBenchmarkService);
    }
}
