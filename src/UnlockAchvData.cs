/*
 * Serializable record linking a numeric Id to an achievement.
 */
using Beltelio;

[System.Serializable]
public class UnlockAchvData {
  public int Id;
  public string AchvId;
  public string Description;
}
