using UnityEngine;

public class GameUtility {

    public static float GetLevelPoint(int level)
    {
        return (level * 1.3f) + level;
    }
}
