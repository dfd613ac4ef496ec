// Stand-in for the AdMobBuddy ad service: it shows no video and reports every rewarded video as watched.
using System;

namespace AdMobBuddy
{
    public class RewardedVideoEventArgs : EventArgs
    {
        public bool Success { get; set; }
    }

    public interface IAdManager
    {
        event EventHandler<RewardedVideoEventArgs> OnVideoReward;

        void DisplayRewardedVideoAd();
    }

    public class AdManager : IAdManager
    {
        public event EventHandler<RewardedVideoEventArgs> OnVideoReward;

        public void DisplayRewardedVideoAd()
        {
            OnVideoReward?.Invoke(this, new RewardedVideoEventArgs { Success = true });
        }
    }
}
