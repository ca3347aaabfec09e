/*
 * Unlocks trophies through GameService.trophyManager. UnlockTrophy grants one trophy by ID when a
 * manager exists and the trophy is still locked. CheckUnlockedAchievements walks every trophy
 * index, skips those already unlocked and asks CheckTrophyCondition whether the game state now
 * satisfies each one. That check reads globals from the runtime progression, level variables from
 * the active GameController and booleans from the save context. Several IDs always return false
 * there, so only direct UnlockTrophy calls can grant them.
 */
using UnityEngine;

public static class GameAchievements
{
    public static void CheckUnlockedAchievements()
    {
        var trophyCollection = GameService.trophyManager.trophyCollection;
        // Indices run over the collection's trophy list and are cast to TrophyIDS in
        // CheckTrophyCondition, so the enum order must match that list.
        for (int i = 0; i < trophyCollection.trophies.Count; ++i)
        {
            if (GameService.trophyManager.IsTrophyUnlocked(i))
            {
                continue;
            }
            if (CheckTrophyCondition(i))
            {
                GameService.trophyManager.UnlockTrophy(i);
            }
        }
    }

    public static void UnlockTrophy(TrophyIDS trophyID)
    {
        // A null manager makes this a no-op, and the unlocked check avoids repeating an unlock
        // call for a trophy already held.
        if (GameService.trophyManager != null && !GameService.trophyManager.IsTrophyUnlocked(trophyID))
        {
            GameService.trophyManager.UnlockTrophy(trophyID);
        }
    }

    private static bool CheckTrophyCondition(int trophyIndex)
    {
        GameController game = GameController.instance;
        // The save context is read only by the secret-area case.
        SaveDataContext context = GameService.saveManager.context;

        // IDs without a case fall through to the final return false.
        switch ((TrophyIDS)trophyIndex)
        {
            case TrophyIDS.ONE_TIME_DEAD:
                return game.Progression.variables.GetInt("CYCLE_COUNT") > 0;
            case TrophyIDS.ONE_TIME_SAVE:
                return false;
            case TrophyIDS.ONE_TIME_BONFIRE:
                return false;
            case TrophyIDS.ONE_TIME_SUNRAY:
                return false;
            case TrophyIDS.ONE_TIME_FREEJAIL:
                return false;
            case TrophyIDS.PROG_ALL_POWERS:
                return 
                    game.GetGlobalVariable("STELE_CRITICAL").IntValue > 0 &&
                    game.GetGlobalVariable("STELE_STUN").IntValue > 0 &&
                    game.GetGlobalVariable("STELE_DOWN").IntValue > 0 &&
                    game.GetGlobalVariable("STELE_BLEEDING").IntValue > 0 &&
                    game.GetGlobalVariable("STELE_VORPAL").IntValue > 0;
            case TrophyIDS.PROG_ALL_ECHOES:
                return
                    game.GetLevelVariable("Echo1").BoolValue &&
                    game.GetLevelVariable("Echo2").BoolValue &&
                    game.GetLevelVariable("Echo3").BoolValue &&
                    game.GetLevelVariable("Echo4").BoolValue;
            case TrophyIDS.PROG_ALL_FRAGS:
                // Fragment is a count: 100 or more qualifies, so 99 does not.
                return game.GetLevelVariable("Fragment").IntValue >= 100;
            case TrophyIDS.PROG_ALL_BOOKS:
                return game.GetLevelVariable("BookRead_1").BoolValue &&
                        game.GetLevelVariable("BookRead_2").BoolValue &&
                        game.GetLevelVariable("BookRead_3").BoolValue &&
                        game.GetLevelVariable("BookRead_4").BoolValue &&
                        game.GetLevelVariable("BookRead_5").BoolValue &&
                        game.GetLevelVariable("BookRead_6").BoolValue &&
                        game.GetLevelVariable("BookRead_7").BoolValue;
            case TrophyIDS.PROG_ALL_NPC:
                {
                    // Each counter must reach its own threshold; for example, a DialoghiImpiccato
                    // of 2 fails even when every other count is met.
                    return game.GetLevelVariable("DialoghiStrega").IntValue >= 5
                        && game.GetLevelVariable("DialoghiImpiccato").IntValue >= 3
                        && game.GetLevelVariable("DialoghiSacerdotessa").IntValue >= 5
                        && game.GetLevelVariable("DialoghiPorta").IntValue >= 4
                        && game.GetLevelVariable("DialoghiRe").IntValue >= 3
                        && game.GetLevelVariable("DialoghiHunter").IntValue >= 3
                        && game.GetLevelVariable("DialoghiBlackSmith").IntValue >= 4;
                }
            case TrophyIDS.PROG_ALL_SECRETS_AREA:
                // Each wall flag defaults to true when missing, so the trophy needs all three
                // stored as false; one true or absent flag fails it.
                return !(context.gameData.GetBool("PASSAGGIO_SEGRETO_SEGRETECITTA_MURO", true) || context.gameData.GetBool("PASSAGGIO_SEGRETO_PALUDE_MURO", true) || context.gameData.GetBool("PASSAGGIO_SEGRETO_DESERTOMURO", true));
            case TrophyIDS.PROG_ALL_KEYS:
                return game.Progression.SquareKey && game.Progression.DiamondKey && game.Progression.PolygonKey;
            case TrophyIDS.KILL_BOSS_CEMETERY:
                // Each boss trophy needs its level variable to equal exactly 2; any other value,
                // including 3, fails.
                return game.GetLevelVariable("COSTA_MINIBOSS_CIMITERO").IntValue == 2;
            case TrophyIDS.KILL_BOSS_ACQUA:
                return game.GetLevelVariable("DUNGEON1_MINIBOSS").IntValue == 2;
            case TrophyIDS.KILL_BOSS_FUOCO:
                return game.GetLevelVariable("DUNGEON2_MINIBOSS").IntValue == 2;
            case TrophyIDS.KILL_BOSS_ELECTRICITY:
                return game.GetLevelVariable("DUNGEON3_MINIBOSS").IntValue == 2;
            case TrophyIDS.KILL_THE_KING:
                return game.GetLevelVariable("CRIPTARE_KING").IntValue == 2;
            case TrophyIDS.KILL_ALL_GIANTS:
                return game.GetLevelVariable("MONTAGNE_GIGANTE").IntValue == 2 &&
                        game.GetLevelVariable("FORESTA_GIGANTE").IntValue == 2 &&
                        game.GetLevelVariable("CITTA_GIGANTE").IntValue == 2;
            case TrophyIDS.KILL_FINAL_BOSS:
                // FINAL_BOSS is a Boolean, true only while the final fight runs (BossBattleFinal's
                // bossBattleVar; Arianna.SetLifeless reads it so): it never records the kill, so
                // BossBattleFinal grants this trophy and EndLevel grants COMPLETE_NORMAL.
                return false;
            case TrophyIDS.COMPLETE_NORMAL:
                return false;
        }
        return false;
    }
}
