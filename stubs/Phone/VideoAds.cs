// Stand-in for the phone's video-ad service (the ad network's SDK that AdsModel asks for a rewarded video): it
// records each placement asked for (Requests, and a line on standard error) and never has an ad to show, so every
// request ends at once as not watched.
using System;
using System.Collections.Generic;

public static class VideoAds
{
    public static readonly List<string> Requests = new List<string>();

    public static void ShowRewardedVideo(string placement, Action<bool> finished)
    {
        Requests.Add(placement);
        Console.Error.WriteLine("[Phone] video ad asked for " + placement + ": none available");
        finished(false);
    }
}
