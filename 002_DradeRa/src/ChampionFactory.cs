/*
 * Builds champions from prefabs loaded through ChampionManager. The player variant takes its
 * ChampionSO from the current training data, gets camera, input, range display and the Player tag,
 * and loses its outline. Enemy and ally variants first pass the requested ChampionSO through
 * EnsureAiUsable. They then tag the instance, attach a hidden outline in their team colour and
 * initialize it.
 */
using UnityEngine;

public static class ChampionFactory
{
    public static ChampionController CreatePlayer(Transform transform)
    {
        var championSO = TrainingConfig.GetCurrentTrainingData().championSO;
        var instance = Object.Instantiate(ChampionManager.LoadChampion(championSO), transform);
        ChampionController player = instance.GetComponent<ChampionController>();
        player.InitChampion(championSO);
        player.SetCameraOnChampion();
        player.tag = "Player";
        player.InitializeRangeDisplay();
        player.gameObject.AddComponent<PlayerInputDistributor>().InitializeControllers(player);
        // The player gets no hover outline: the component is destroyed and the reference cleared.
        Object.Destroy(player.outline);
        player.outline = null;
        return player;
    }

    public static ChampionController CreateEnemy(ChampionSO championSO, Transform transform)
    {
        championSO = EnsureAiUsable(championSO, "enemy");
        if (championSO == null) return null;

        var instance = Object.Instantiate(ChampionManager.LoadChampion(championSO), transform);
        ChampionController enemyController = instance.GetComponent<ChampionController>();
        enemyController.tag = "Enemies";
        // Expects a child named "Actor"; if Find returns null, reading gameObject throws a
        // NullReferenceException.
        var outline = enemyController.transform.Find("Actor").gameObject.AddComponent<Outline>();
        outline.OutlineMode = Outline.Mode.OutlineVisible;
        outline.OutlineColor = Actor.enemyOutlineColor;
        outline.OutlineWidth = 2.0f;
        outline.UpdateMaterialProperties();
        // The outline is added disabled, so it stays hidden until it is enabled elsewhere.
        outline.enabled = false;
        enemyController.outline = outline;
        enemyController.InitChampion(championSO);

        return enemyController;
    }

    public static ChampionController CreateAlly(ChampionSO championSO, Transform transform)
    {
        championSO = EnsureAiUsable(championSO, "ally");
        // Null here only when the fallback lookup also returned null.
        if (championSO == null) return null;

        var instance = Object.Instantiate(ChampionManager.LoadChampion(championSO), transform);
        ChampionController allyController = instance.GetComponent<ChampionController>();
        allyController.tag = "Allies";
        var outline = allyController.transform.Find("Actor").gameObject.AddComponent<Outline>();
        outline.OutlineMode = Outline.Mode.OutlineVisible;
        outline.OutlineColor = Actor.allyOutlineColor;
        outline.OutlineWidth = 2.0f;
        outline.UpdateMaterialProperties();
        outline.enabled = false;
        allyController.outline = outline;
        allyController.InitChampion(championSO);

        return allyController;
    }

    /// <summary>
    /// Replaces a null or non-AI-usable ChampionSO with a fixed default from
    /// ChampionManager.GetAiChampion and logs an error naming the team; a usable one is returned
    /// unchanged.
    /// </summary>
    private static ChampionSO EnsureAiUsable(ChampionSO championSO, string team)
    {
        if (championSO == null)
        {
            Debug.LogError(">>> ChampionFactory: " + team + " champion is null; falling back to the default champion.");
            return ChampionManager.GetAiChampion(ChampionKey.Ezreal.ToString());
        }

        if (!championSO.isAiUsable)
        {
            Debug.LogError(">>> ChampionFactory: " + team + " champion '" + championSO.keyName +
                           "' is not AI-usable; falling back to the default champion.");
            return ChampionManager.GetAiChampion(ChampionKey.Ezreal.ToString());
        }

        return championSO;
    }
}
