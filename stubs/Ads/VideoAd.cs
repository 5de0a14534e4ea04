// Stand-in for the video-ad service, written from GameManager's call. It plays no video: it logs that
// a video ad was shown and reports the end on a later frame. No reward, no payment.
using UnityEngine;

namespace Ads
{
    public class VideoAd : MonoBehaviour
    {
        System.Action finished;

        public static void Show(System.Action finished)
        {
            Debug.Log("A video ad was shown");
            GameObject g = new GameObject("VideoAd");
            DontDestroyOnLoad(g);
            g.AddComponent<VideoAd>().finished = finished;
        }

        void Update()
        {
            Destroy(gameObject);
            finished();
        }
    }
}
