/*
 * Packs the game's PlayerPrefs entries (character attributes, game data, inventory, daily reward
 * state, offer flag and costume unlocks) into one '$'-separated string and an ASCII byte array. It
 * can also write such a string back into PlayerPrefs. Save and Load share a fixed field order:
 * position n in the joined string is the key read at position n in Save and written at index n in
 * Load, so a new key has to be appended at the end of both. ConvertFromByte turns the bytes back
 * into the string Load expects.
 */
using UnityEngine;

[System.Serializable]public class SaveData : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys; the constant names are only handles, and the strings are what is stored.
    /// </summary>
    const string alasterData = "alaster_attributes";
    const string ednaData = "edna_attributes";
    const string gameData = "gamedata";
    const string inventoryData = "inventory";
    const string consumeData = "consumable";
    const string lastReward = "LastReward";
    const string lastRewardTime = "LastRewardTime";
    const string louisaData = "louisa_attributes";
    const string selected = "selected";
    const string getOffer = "getOffer";

    const string xmas_a = "costume_alaster_1";
    const string xmas_e = "costume_edna_1";
    const string xmas_l = "costume_louisa_1";

    const string brave_a = "costume_alaster_2";
    const string brave_e = "costume_edna_2";
    const string brave_l = "costume_louisa_2";

    const string lny_a = "costume_alaster_3";
    const string lny_e = "costume_edna_3";
    const string lny_l = "costume_louisa_3";

    const string soulData = "soul_attributes";
    const string casual_a = "costume_alaster_4";
    const string casual_e = "costume_edna_4";
    const string casual_l = "costume_louisa_4";
    const string casual_s = "costume_soul_1";

    /// <summary>
    /// Last string produced by Save; byteData holds the same text as ASCII.
    /// </summary>
    public string allData;
    public byte[] byteData;

    public void Save()
    {
        // Integer keys are read with GetInt, so a missing key becomes "0", while a missing string
        // key becomes an empty field. There are 24 fields in all, indices 0 to 23.
        string[] sArray = new string[] {
                                            PlayerPrefs.GetString(alasterData),
                                            PlayerPrefs.GetString(ednaData),
                                            PlayerPrefs.GetString(gameData),
                                            PlayerPrefs.GetString(inventoryData),
                                            PlayerPrefs.GetString(consumeData),
                                            PlayerPrefs.GetInt(lastReward).ToString(),
                                            PlayerPrefs.GetString(lastRewardTime),
                                            PlayerPrefs.GetString(louisaData),
                                            PlayerPrefs.GetString(selected),
                                            PlayerPrefs.GetInt(getOffer).ToString(),
                                            PlayerPrefs.GetInt(xmas_a).ToString(),
                                            PlayerPrefs.GetInt(xmas_e).ToString(),
                                            PlayerPrefs.GetInt(xmas_l).ToString(),
                                            PlayerPrefs.GetInt(brave_a).ToString(),
                                            PlayerPrefs.GetInt(brave_e).ToString(),
                                            PlayerPrefs.GetInt(brave_l).ToString(),
                                            PlayerPrefs.GetInt(lny_a).ToString(),
                                            PlayerPrefs.GetInt(lny_e).ToString(),
                                            PlayerPrefs.GetInt(lny_l).ToString(),
                                            PlayerPrefs.GetString(soulData),
                                            PlayerPrefs.GetInt(casual_a).ToString(),
                                            PlayerPrefs.GetInt(casual_e).ToString(),
                                            PlayerPrefs.GetInt(casual_l).ToString(),
                                            PlayerPrefs.GetInt(casual_s).ToString(),
                                        };

        // Any '$' inside a stored string would split into an extra field on Load and shift every
        // later index, so stored values must not contain it.
        allData = string.Join("$", sArray);

        ConvertToByte();
    }

    public void Load(string savedata)
    {
        // Fields are matched by position. A shorter string, such as one saved before later keys
        // were added, leaves the missing keys as they are.
        string[] data = savedata.Split('$');

        if(data.Length > 0)
        {
            // Empty fields are skipped, so an empty value never overwrites an existing preference.
            if(!string.IsNullOrEmpty(data[0]))
            {
                PlayerPrefs.SetString(alasterData, data[0]);
            }
        }

        if (data.Length > 1)
        {
            if (!string.IsNullOrEmpty(data[1]))
            {
                PlayerPrefs.SetString(ednaData, data[1]);
            }
        }

        if (data.Length > 2)
        {
            if (!string.IsNullOrEmpty(data[2]))
            {
                PlayerPrefs.SetString(gameData, data[2]);
            }
        }

        if (data.Length > 3)
        {
            if (!string.IsNullOrEmpty(data[3]))
            {
                PlayerPrefs.SetString(inventoryData, data[3]);
            }
        }

        if (data.Length > 4)
        {
            if (!string.IsNullOrEmpty(data[4]))
            {
                PlayerPrefs.SetString(consumeData, data[4]);
            }
        }

        if (data.Length > 5)
        {
            if (!string.IsNullOrEmpty(data[5]))
            {
                // int.Parse throws on text that is not a whole number, which ends Load with the
                // earlier fields already written.
                PlayerPrefs.SetInt(lastReward, int.Parse(data[5]));
            }
        }

        if (data.Length > 6)
        {
            if (!string.IsNullOrEmpty(data[6]))
            {
                PlayerPrefs.SetString(lastRewardTime, data[6]);
            }
        }

        if (data.Length > 7)
        {
            if (!string.IsNullOrEmpty(data[7]))
            {
                PlayerPrefs.SetString(louisaData, data[7]);
            }
        }

        if (data.Length > 8)
        {
            if (!string.IsNullOrEmpty(data[8]))
            {
                PlayerPrefs.SetString(selected, data[8]);
            }
        }

        if (data.Length > 9)
        {
            if (!string.IsNullOrEmpty(data[9]))
            {
                PlayerPrefs.SetInt(getOffer, int.Parse(data[9]));
            }
        }

        if (data.Length > 10)
        {
            if (!string.IsNullOrEmpty(data[10]))
            {
                PlayerPrefs.SetInt(xmas_a, int.Parse(data[10]));
            }
        }

        if (data.Length > 11)
        {
            if (!string.IsNullOrEmpty(data[11]))
            {
                PlayerPrefs.SetInt(xmas_e, int.Parse(data[11]));
            }
        }

        if (data.Length > 12)
        {
            if (!string.IsNullOrEmpty(data[12]))
            {
                PlayerPrefs.SetInt(xmas_l, int.Parse(data[12]));
            }
        }

        if (data.Length > 13)
        {
            if (!string.IsNullOrEmpty(data[13]))
            {
                PlayerPrefs.SetInt(brave_a, int.Parse(data[13]));
            }
        }

        if (data.Length > 14)
        {
            if (!string.IsNullOrEmpty(data[14]))
            {
                PlayerPrefs.SetInt(brave_e, int.Parse(data[14]));
            }
        }

        if (data.Length > 15)
        {
            if (!string.IsNullOrEmpty(data[15]))
            {
                PlayerPrefs.SetInt(brave_l, int.Parse(data[15]));
            }
        }

        if (data.Length > 16)
        {
            if (!string.IsNullOrEmpty(data[16]))
            {
                PlayerPrefs.SetInt(lny_a, int.Parse(data[16]));
            }
        }

        if (data.Length > 17)
        {
            if (!string.IsNullOrEmpty(data[17]))
            {
                PlayerPrefs.SetInt(lny_e, int.Parse(data[17]));
            }
        }

        if (data.Length > 18)
        {
            if (!string.IsNullOrEmpty(data[18]))
            {
                PlayerPrefs.SetInt(lny_l, int.Parse(data[18]));
            }
        }

        if (data.Length > 19)
        {
            if (!string.IsNullOrEmpty(data[19]))
            {
                // soulData sits between the costume ints, so the index, not the field's type,
                // decides which key is written.
                PlayerPrefs.SetString(soulData, data[19]);
            }
        }

        if (data.Length > 20)
        {
            if (!string.IsNullOrEmpty(data[20]))
            {
                PlayerPrefs.SetInt(casual_a, int.Parse(data[20]));
            }
        }

        if (data.Length > 21)
        {
            if (!string.IsNullOrEmpty(data[21]))
            {
                PlayerPrefs.SetInt(casual_e, int.Parse(data[21]));
            }
        }

        if (data.Length > 22)
        {
            if (!string.IsNullOrEmpty(data[22]))
            {
                PlayerPrefs.SetInt(casual_l, int.Parse(data[22]));
            }
        }

        // Last field; anything beyond index 23 is ignored.
        if (data.Length > 23)
        {
            if (!string.IsNullOrEmpty(data[23]))
            {
                PlayerPrefs.SetInt(casual_s, int.Parse(data[23]));
            }
        }

    }

    private void ConvertToByte()
    {
        // ASCII encoding turns any character outside 0-127 into '?', so non-ASCII text in the
        // prefs does not survive a round trip.
        byteData = System.Text.Encoding.ASCII.GetBytes(allData);
    }

    /// <summary>
    /// Inverse of ConvertToByte; pass it byteData, or bytes built the same way, and hand the result
    /// to Load.
    /// </summary>
    public string ConvertFromByte(byte[] source)
    {
        return System.Text.Encoding.ASCII.GetString(source);
    }
}
