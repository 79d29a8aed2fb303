using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the reward video; a finished one grants the reward saved in "RewardVideoReward": 1 the
/// selected skin, 2 the camera mode.
/// </summary>
public class VideoAdHandler : MonoBehaviour
{
    public static VideoAdHandler instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowAdvertisement()
    {
        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = HandleShowResult });
    }

    void HandleShowResult(ShowResult result)
    {
        if (result != ShowResult.Finished)
        {
            return;
        }
        GameManager GM = FindObjectOfType<GameManager>();
        if (PlayerPrefs.GetInt("RewardVideoReward") == 1)
        {
            PlayerPrefs.SetInt("VendingMachineSkin_" + GM.SelectedMaterial + "_Unlocked", 1);
            GM.SelectOrUnlockVendingMachineSkin(GM.SelectedMaterial);
        }
        else if (PlayerPrefs.GetInt("RewardVideoReward") == 2)
        {
            PlayerPrefs.SetInt("CameraModeUnlocked", 1);
            GM.SwitchCameraModeNow();
        }
    }
}
