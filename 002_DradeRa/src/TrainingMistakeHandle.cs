/*
 * Fans each training mistake out to a list of responses. MistakeHandler subscribes to the
 * training's mistake event, runs every registered response in the order added, and can reset them
 * all. Responses play a sound, flash the screen edge, or set a health bar, player or champion
 * health, or lives text. Those tied to a LivesTrainingEndHandler read CurrentLives when they run
 * and scale health by current over max lives. Their result therefore depends on whether the lives
 * handler's own mistake subscriber has already run.
 */
using System.Collections.Generic;
using UnityEngine;

public class MistakeHandler
{
    private TrainingParent _training;
    private List<ITrainingMistakeResponse> _responses = new List<ITrainingMistakeResponse>();


    public MistakeHandler(TrainingParent training)
    {
        _training = training;
        
        training.SubscribeToMistakeEvent(ExecuteMistakeResponses);
    }

    public void AddResponse(ITrainingMistakeResponse response)
    {
        // Each response is reset as it is added, so it starts in its reset state, such as full
        // health.
        response.Reset();
        _responses ??= new List<ITrainingMistakeResponse>();
        _responses.Add(response);
    }

    private void ExecuteMistakeResponses()
    {
        // Runs in insertion order; a response that throws stops the ones after it.
        foreach (var response in _responses)
        {
            response.ExecuteResponse();
        }
    }
    
    public void ResetResponses()
    {
        foreach (var response in _responses)
        {
            response.Reset();
        }
    }
}


public class AudioResponse : ITrainingMistakeResponse
{
    private int _audioClipId;

    public AudioResponse(int audioClipId = 1)
    {
        _audioClipId = audioClipId;
    }

    /// <summary>
    /// A one-shot sound leaves nothing to undo.
    /// </summary>
    public void Reset()
    {
        
    }

    public void ExecuteResponse()
    {
        AudioManager.instance.PlayEffectUp(_audioClipId);
    }
}

public class LifeBarHUDResponse : ITrainingMistakeResponse
{
    private Actor _actor;
    private LivesTrainingEndHandler _livesHandler;

    public LifeBarHUDResponse(Actor actor, LivesTrainingEndHandler livesTrainingEndHandler)
    {
        _actor = actor;
        _livesHandler = livesTrainingEndHandler;
    }

    public void ExecuteResponse()
    {
        // Health follows lives left; example: max health 100 with 2 of 3 lives sets health to two
        // thirds of 100.
        _actor.SetHealth(_actor.GetMaxHealth() * _livesHandler.CurrentLives / _livesHandler.MaxLives);
    }

    public void Reset()
    {
        _actor.SetHealth(_actor.GetMaxHealth());
    }

}
public class LifeHudTextResponse : ITrainingMistakeResponse
{
    private HUDControllerParent _hudController;
    private LivesTrainingEndHandler _livesHandler;

    public LifeHudTextResponse(HUDControllerParent hudController, LivesTrainingEndHandler livesTrainingEndHandler)
    {
        _hudController = hudController;
        _livesHandler = livesTrainingEndHandler;
    }

    public void ExecuteResponse()
    {
        _hudController.SetLives(_livesHandler.CurrentLives);
    }

    public void Reset()
    {
        // Shows the full life count, matching a lives handler that has not yet lost a life.
        _hudController.SetLives(_livesHandler.MaxLives);
    }

}

public class PlayerHealthPointsResponse : ITrainingMistakeResponse
{
    private readonly LivesTrainingEndHandler _livesHandler;

    public PlayerHealthPointsResponse(LivesTrainingEndHandler livesTrainingEndHandler)
    {
        _livesHandler = livesTrainingEndHandler;
    }

    public void ExecuteResponse()
    {
        // The player is looked up on every call, and Unity's bool conversion treats a missing or
        // destroyed player as absent, so nothing happens then.
        ChampionController player = MobaTrainingParent.GetChampionPlayer();
        if (!player)
        {
            return;
        }
        player.SetHealth(player.GetMaxHealth()*_livesHandler.CurrentLives/_livesHandler.MaxLives);
    }

    public void Reset()
    {
        ChampionController player = MobaTrainingParent.GetChampionPlayer();
        if (!player)
        {
            return;
        }

        player.SetHealth(player.GetMaxHealth());
    }

}

public class ChampionHealthPointsResponse : ITrainingMistakeResponse
{
    private readonly LivesTrainingEndHandler _livesHandler;
    private readonly ChampionController _championController;

    public ChampionHealthPointsResponse(LivesTrainingEndHandler livesTrainingEndHandler, ChampionController championController)
    {
        _livesHandler = livesTrainingEndHandler;
        _championController = championController;
    }

    public void ExecuteResponse()
    {
        // The null-conditional skips the call when no controller reference was given.
        _championController?.SetHealth(_championController.GetMaxHealth()*_livesHandler.CurrentLives/_livesHandler.MaxLives);
    }

    public void Reset()
    {
        _championController?.SetHealth(_championController.GetMaxHealth());
    }

}

public class RedScreenEdgeFeedbackResponse : ITrainingMistakeResponse
{
    private ScreenEdgeDamageFeedbackController _screenEdge;
    public const float ALPHA_VALUE = 0.64f;
    public const float SOFT_VALUE = 0.04f;

    public RedScreenEdgeFeedbackResponse(float alphaValue = ALPHA_VALUE)
    {
        // The controller is found once, here; the alpha is set before the reset so the reset
        // applies to the configured alpha.
        _screenEdge = Object.FindObjectOfType<ScreenEdgeDamageFeedbackController>();
        _screenEdge.Alpha = alphaValue;
        _screenEdge.Reset();
    }

    public void Reset()
    {
        _screenEdge.Reset();
    }

    public void ExecuteResponse()
    {
        _screenEdge.Display();
    }
}
