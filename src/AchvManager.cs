/*
 * Turns game events into achievement calls on ApplicationLogic. One-off achievements are unlocked
 * only when the caller passes isFirst. Progressive achievements are advanced by 5 on each
 * qualifying event. Character achievements go through a map that Init builds, so the character
 * methods depend on Init having run first.
 */
using System.Collections.Generic;
using Beltelio;

public class AchvManager : Singleton<AchvManager> {
  private const string FIRST_UNLOCK_ID = "YOUR_ACHIEVEMENT_ID_FIRST_UNLOCK";
  private const string FIRST_WORLD_WIN_ID = "YOUR_ACHIEVEMENT_ID_FIRST_WORLD_WIN";
  private const string FIRST_FRIEND_WIN_ID = "YOUR_ACHIEVEMENT_ID_FIRST_FRIEND_WIN";

  /// <summary>
  /// Maps a character Id to its achievement id. The map stays null until Init fills it. Ids 4 to 7
  /// have no entry, so unlocking those characters advances nothing.
  /// </summary>
  private Dictionary<int, string> CHARACTER_IDS;
  /// <summary>
  /// On every world win, each id in this list is advanced together, so all of them progress at the
  /// same rate.
  /// </summary>
  private string[] WORLD_WIN_IDS = new string[] {
    "YOUR_ACHIEVEMENT_ID_WWC1", //WWC1
    "YOUR_ACHIEVEMENT_ID_WWC2", //WWC2
    "YOUR_ACHIEVEMENT_ID_WWC3", //WWC3
    "YOUR_ACHIEVEMENT_ID_WWC4", //WWC4
    "YOUR_ACHIEVEMENT_ID_WWC5", //WWC5
    "YOUR_ACHIEVEMENT_ID_WWC6",  //WWC6
    "YOUR_ACHIEVEMENT_ID_WWC7"  //WWC7
  };
  private string[] FRIEND_WIN_IDS = new string[] {
    "YOUR_ACHIEVEMENT_ID_FWC1", //FWC1
    "YOUR_ACHIEVEMENT_ID_FWC2", //FWC2
    "YOUR_ACHIEVEMENT_ID_FWC3", //FWC3
    "YOUR_ACHIEVEMENT_ID_FWC4"  //FWC4
  };

  /// <summary>
  /// Builds the character map after the base Init. Dictionary.Add throws on a duplicate key, so
  /// each Id may appear only once here.
  /// </summary>
  public override void Init() {
    base.Init();
    CHARACTER_IDS = new Dictionary<int, string>();
    CHARACTER_IDS.Add(0, "YOUR_ACHIEVEMENT_ID_CHARA_0");
    CHARACTER_IDS.Add(1, "YOUR_ACHIEVEMENT_ID_CHARA_1");
    CHARACTER_IDS.Add(2, "YOUR_ACHIEVEMENT_ID_CHARA_2");
    CHARACTER_IDS.Add(3, "YOUR_ACHIEVEMENT_ID_CHARA_3");
    CHARACTER_IDS.Add(8, "YOUR_ACHIEVEMENT_ID_CHARA_8"); //リン
    CHARACTER_IDS.Add(9, "YOUR_ACHIEVEMENT_ID_CHARA_9"); //コヴァル
    CHARACTER_IDS.Add(10, "YOUR_ACHIEVEMENT_ID_CHARA_10"); //オッタ
    CHARACTER_IDS.Add(11, "YOUR_ACHIEVEMENT_ID_CHARA_11"); //カシュエ
    CHARACTER_IDS.Add(12, "YOUR_ACHIEVEMENT_ID_CHARA_12"); //ルージュ
    CHARACTER_IDS.Add(13, "YOUR_ACHIEVEMENT_ID_CHARA_13"); //テュルク
    CHARACTER_IDS.Add(14, "YOUR_ACHIEVEMENT_ID_CHARA_14"); //ビアンコ
    CHARACTER_IDS.Add(15, "YOUR_ACHIEVEMENT_ID_CHARA_15"); //リキカムィ
  }

  /// <summary>
  /// Unlocks the first-unlock achievement only when isFirst is true. Separately, the character's
  /// own achievement is advanced by 5 if its Id is in the map; an Id that is not listed is ignored
  /// rather than treated as an error.
  /// </summary>
  public void UnlockCharaId(CharaData chara, bool isFirst) {
    if (isFirst) {
      ApplicationLogic.Instance.UnlockAchievement(FIRST_UNLOCK_ID);
    }
    if (CHARACTER_IDS.ContainsKey(chara.Id)) {
      ApplicationLogic.Instance.IncrementAchievement(CHARACTER_IDS[chara.Id], 5);
    }
  }

  /// <summary>
  /// Does the same character lookup as UnlockCharaId but takes a raw Id and never touches the
  /// first-unlock achievement.
  /// </summary>
  public void UnlockTexCharaId(int id) {
    if (CHARACTER_IDS.ContainsKey(id)) {
      ApplicationLogic.Instance.IncrementAchievement(CHARACTER_IDS[id], 5);
    }
  }

  /// <summary>
  /// For example, the first world win unlocks FIRST_WORLD_WIN_ID and also adds 5 to each of the
  /// seven WORLD_WIN_IDS. Later wins only add the 5 to each.
  /// </summary>
  public void UpdateVsWorldWin(bool isFirst) {
    if (isFirst) {
      ApplicationLogic.Instance.UnlockAchievement(FIRST_WORLD_WIN_ID);
    }
    foreach (string id in WORLD_WIN_IDS) {
      ApplicationLogic.Instance.IncrementAchievement(id, 5);
    }
  }

  /// <summary>
  /// Follows the same pattern as the world win, using the four friend-win ids.
  /// </summary>
  public void UpdateVsFriendWin(bool isFirst) {
    if (isFirst) {
      ApplicationLogic.Instance.UnlockAchievement(FIRST_FRIEND_WIN_ID);
    }
    foreach (string id in FRIEND_WIN_IDS) {
      ApplicationLogic.Instance.IncrementAchievement(id, 5);
    }
  }

  // ＷＷＣ１～２（回数指定）
  public bool UnlockVsWorldWinCont(int target, int count) {
    return false;
  }
}
