/*
 * The tests' scene: the example's scene with two players (1 USSR "Nikita", 2 USA "Jack") and a
 * chosen local side, over a reset engine, native library and option list. Helpers open popups
 * through the popup manager, step frames, offer options and find a popup's wired parts by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestScene : IDisposable
{
    public const int USSR = 1;
    public const int USA = 2;

    public readonly PopupManager Popups;
    public readonly TwilightStruggle Game;

    public TestScene(EPlayer local = EPlayer.USSR)
    {
        EngineHost.Reset();
        TwilightLib.Reset();
        GameOptions.m_OptionCount = 0;
        GameOptions.m_bShowWaitingMessage = false;
        Popups = Scene.Build();
        Game = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        World.m_PlayerID[(int)EPlayer.USSR] = USSR;
        World.m_PlayerID[(int)EPlayer.US] = USA;
        TwilightLib.Put(new GamePlayerInfo { displayName = "Nikita" }, USSR);
        TwilightLib.Put(new GamePlayerInfo { displayName = "Jack" }, USA);
        TwilightLib.LocalPlayerIndex = local == EPlayer.US ? USA : USSR;
        GameWorld.m_LocalPlayerSuperpower = local;
    }

    public GameWorld World { get { return Game.m_GameWorld; } }

    public T Popup<T>(EPopups popup) where T : Popup_Base
    {
        return (T)Popups.m_Popups[(int)popup];
    }

    public T Open<T>(EPopups popup) where T : Popup_Base
    {
        Popups.SetPopup(popup);
        return Popup<T>(popup);
    }

    public void Step(float seconds, float deltaTime = 0.1f)
    {
        for (float t = 0.0f; t < seconds - 0.0001f; t += deltaTime)
        {
            EngineHost.Step(deltaTime);
        }
    }

    /// <summary>
    /// Offers the options (selection ID, hint, text) to the local player.
    /// </summary>
    public void Offer(params (int id, int hint, string text)[] options)
    {
        for (int i = 0; i < options.Length; i++)
        {
            GameOptions.m_GameOption[i] = new GameOptions.GameOption { selectionID = (ushort)options[i].id, selectionHint = (ushort)options[i].hint, optionText = options[i].text };
        }
        GameOptions.m_OptionCount = options.Length;
    }

    /// <summary>
    /// The object the scene wired to the popup's field (a "." joins a struct field's name).
    /// </summary>
    public GameObject Part(Component popup, string field)
    {
        return GameObject.Find("/PopupManager/" + popup.GetType().Name + "/" + field);
    }

    public string Text(Component popup, string field)
    {
        return Part(popup, field).GetComponent<Text>().text;
    }

    public bool Shown(Component popup, string field)
    {
        return Part(popup, field).activeSelf;
    }

    public bool Played(SoundEffects effect)
    {
        return Game.m_musicHandler.m_SoundEffects[(int)effect].isPlaying;
    }

    public void Dispose()
    {
        EngineHost.Reset();
    }
}
