/*
 * Serializable scene reference that holds an id, a scene name, a darkness flag and a repeat flag,
 * all set in the inspector. The repeat count is not serialized with it; it is kept in PlayerPrefs
 * instead. Converting a SceneField to string yields its scene name.
 */
using UnityEngine;

namespace GarnoNo
{
  [System.Serializable]
  public class SceneField
  {
      [SerializeField]
      private bool isDark;
      [SerializeField]
      private Object sceneAsset;
      [SerializeField]
      private int id;
      [SerializeField]
      private bool canRepeat = true;
      [SerializeField]
      private string sceneName = string.Empty;

      public int RepeatCount {
          // The key is the id followed by "LevelRepeatCount", so fields that share an id share one
          // count, and an id never saved reads 0.
          get { return PlayerPrefs.GetInt(ID + "LevelRepeatCount", 0); }
          set {
              PlayerPrefs.SetInt(ID + "LevelRepeatCount", value);
          }
      }

      public int ID {
          get { return id; }
      }

      public string SceneName {
          get { return sceneName; }
      }

      public bool CanRepeat {
          get { return canRepeat; }
          set {
              canRepeat = value;
          }
      }

      public bool IsDark
      {
        get {return isDark;}
        set {isDark = value;}
      }
      // makes it work with the existing Unity methods (LoadLevel/LoadScene)
      public static implicit operator string(SceneField sceneField)
      {
          return sceneField.SceneName;
      }
  }
}
