// Stand-in for the ad network's manager, which is not here: no rewarded ad is ever ready unless a test says so.
public class AdsManager
{
    public static AdsManager Instance = new AdsManager();
    public bool rewardedAdReady;

    public bool IsRewardedAdReady() => rewardedAdReady;
}
