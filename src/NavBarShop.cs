/*
 * Binds a ShopItem's buy action either to buying a character or, in the overload that takes texId,
 * to buying one texture for a character. Both handlers first check connectivity, then the coin
 * balance. On failure they open an error or insufficient-coin window and pass false to the
 * callback. On success they spend the coins, record the purchase in user data, make the character
 * current, start a save, unlock achievements, report true, and send an analytics event. User and
 * session data are read from the ApplicationDataLoader singleton when the item is pressed, not
 * when Set is called.
 */
using Beltelio;
using UnityEngine;

public class NavBarShop : MonoBehaviour
{
    public delegate void OnBuyFinished(bool success);

    #region Public Variable
    public ShopItem ShopItem;
    #endregion //Public Variable

    public OnBuyFinished FinishedFunc;

    public void Set(CharaData chara, OnBuyFinished callback)
    {
        FinishedFunc = callback;
        var itemData = new ShopItemData(chara.Id, chara.Price);
        ShopItem.SetInfo(itemData, delegate(ShopItemData i)
        {
            // Fetched on each press, so the handler works on the current data.
            var userData = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
            var sessionData = Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;

            if (!IsNetworkAvailable)
            {
                Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(null, ErrorCode.NetworkNotAvaiable);
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            if (!userData.EnoughCoin(itemData.Price))
            {
                Singleton<SceneManager>.Instance.AddScene<CoinInSufficientTempWindow>();
                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                bool first = false;
                // first is true only when no character had been paid for before this purchase. It
                // must be read before AddPaidChara adds the new character.
                if (userData.PaidCharas() == 0)
                {
                    first = true;
                }
                userData.SpendCoin(itemData.Price);
				var charaInfo = new CharaInfo(chara);
                // A newly bought character starts with texture 0, which matches the 0 in the
                // analytics label below.
                charaInfo.AddTex(0);
                userData.AddPaidChara(charaInfo);
                sessionData.UsingCharaId = chara.Id;
                // The save's result is ignored, and callback(true) is reported without waiting for
                // the save to finish.
                Singleton<ApplicationDataLoader>.Instance.Save((bool success) => { });

                Singleton<AchvManager>.Instance.UnlockCharaId(chara, first);

                if (callback != null)
                {
                    callback(true);
                }
                // The event label is the character's Mode and the texture id joined by an
                // underscore.
                GoogleAnalytics.SendEvent("Exchange", "Character", string.Format ("{0}_{1}", chara.Mode, 0), 0L);
            }
        });
    }

    public void Set(CharaData chara, int texId, OnBuyFinished callback)
    {
        FinishedFunc = callback;
        var itemData = new ShopItemData(chara.Id, chara.Price);
        ShopItem.SetInfo(itemData, delegate(ShopItemData i)
        {
            var userData = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
            var sessionData = Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;

            if (!IsNetworkAvailable)
            {
                Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(null, ErrorCode.NetworkNotAvaiable);
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            if (!userData.EnoughCoin(itemData.Price))
            {
                Singleton<SceneManager>.Instance.AddScene<CoinInSufficientTempWindow>();
                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                userData.SpendCoin(itemData.Price);
                // Adds texId to an existing character. Unlike the other overload, no
                // first-purchase flag is computed.
                userData.AddTex(chara.Id, texId);
                sessionData.UsingCharaId = chara.Id;
                Singleton<ApplicationDataLoader>.Instance.Save((bool success) => { });

                Singleton<AchvManager>.Instance.UnlockTexCharaId(chara.Id);

                if (callback != null)
                {
                    callback(true);
                }
                // This label uses the purchased texId in place of 0.
                GoogleAnalytics.SendEvent("Exchange", "Character", string.Format ("{0}_{1}", chara.Mode, texId), 0L);
            }
        });
    }

    private bool IsNetworkAvailable
    {
        get
        {
            // Only NotReachable counts as offline. Any carrier or local network connection passes.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
