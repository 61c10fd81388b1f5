/// <summary>
/// Plain public integer and string fields describing a payment result.
/// </summary>
public class TencentPayResult
{
    public int resultCode;
    public int payChannel;
    public int payState;
    public int provideState;
    public int saveNum;
    public string resultMsg;
    public string extendInfo;
}
