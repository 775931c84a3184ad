/*
 * Writes the six level-state and high-score arrays of MainSupport.gameState as PlayerPrefs ints
 * and reads them back. Each array takes a number from arrayIndex in call order, and each key is
 * that number followed by the element index, so element 3 of array 0 is key "03". Both methods
 * reset arrayIndex and must visit the arrays in the same order, or values land in the wrong
 * arrays.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

public class SaveLoad
{
    #region Experimental Type Save Method
    private static int arrayIndex;

    public static void WriteGameState()
    {
        GameState state = MainSupport.gameState;
        // reset array index so that the levels' not getting messed up
        arrayIndex = 0;

        saveIntArray(ref state.levelStateCircus);
        saveIntArray(ref state.levelStateJungle);
        saveIntArray(ref state.levelStateCandy);

        saveIntArray(ref state.highscoresCircus);
        saveIntArray(ref state.highscoresJungle);
        saveIntArray(ref state.highscoresCandy);
    }

    public static bool ReadGameState()
    {
        arrayIndex = 0;
        // Key "00" is the first element of the first array. Without it, nothing counts as saved
        // and the current game state is left untouched.
        if (!PlayerPrefs.HasKey("00"))
        {
            return false;
        }

        MainSupport.gameState = new GameState();
        GameState state = MainSupport.gameState;

        restoreIntArray(ref state.levelStateCircus);
        restoreIntArray(ref state.levelStateJungle);
        restoreIntArray(ref state.levelStateCandy);

        restoreIntArray(ref state.highscoresCircus);
        restoreIntArray(ref state.highscoresJungle);
        restoreIntArray(ref state.highscoresCandy);
        return true;
    }

    private static void saveIntArray(ref int[] arrayToSave)
    {
        for (int i = 0; i < arrayToSave.Length; ++i)
        {
            PlayerPrefs.SetInt((arrayIndex.ToString() + i), arrayToSave[i]);
        }
        ++arrayIndex;
    }

    private static void restoreIntArray(ref int[] arrayToRestore)
    {
        if (arrayToRestore == null)
        {
            // A null array in a new GameState is given ten slots, so ten keys are read for it.
            arrayToRestore = new int[10];
        }

        for (int i = 0; i < arrayToRestore.Length; ++i)
        {
            arrayToRestore[i] = PlayerPrefs.GetInt((arrayIndex.ToString() + i), -1);
            // A stored -1 looks the same as a missing key, because -1 is the default passed to
            // GetInt. It throws after MainSupport.gameState has already been replaced.
            if (arrayToRestore[i] == -1)
            {
                throw new Exception("saved data not found for key: " + arrayIndex.ToString() + i);
            }
        }
        ++arrayIndex;
    }
    #endregion
}
