/*
 * The start: does what the engine and its scene would do for one coup. It builds the scene, puts
 * the coup's state into the native library stand-in, opens the coup popup through the popup
 * manager and prints what the popup shows; then presses Roll, shows the rolled result (the die
 * from the command line, 4 if none is given) and presses Check.
 *   dotnet run --project example [die]
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const int k_USSRPlayer = 1;
    const int k_USAPlayer = 2;
    const int k_Iran = 29;

    public static void Main(string[] args)
    {
        int die = args.Length > 0 ? int.Parse(args[0]) : 4;

        PopupManager popups = Scene.Build();
        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        ts.m_GameWorld.m_PlayerID[(int)EPlayer.USSR] = k_USSRPlayer;
        ts.m_GameWorld.m_PlayerID[(int)EPlayer.US] = k_USAPlayer;
        TwilightLib.Put(new GamePlayerInfo { displayName = "Nikita" }, k_USSRPlayer);
        TwilightLib.Put(new GamePlayerInfo { displayName = "Jack" }, k_USAPlayer);
        TwilightLib.LocalPlayerIndex = k_USAPlayer;
        GameWorld.m_LocalPlayerSuperpower = EPlayer.US;

        // The USA coups Iran (stability 2) with a 3 ops card against 2 USSR influence, at DEFCON 3.
        GameData.PlayerCoupCountryState coup = new GameData.PlayerCoupCountryState
        {
            coup_player_index = k_USAPlayer,
            coup_phasing_player = k_USAPlayer,
            coup_source_card_id = 126,
            coup_operations_points = 3,
            coup_operations_adjust_id = new int[8],
            coup_country_stability = 2,
            coup_country_before_influence_ussr = 2,
            coup_stability_target = 4,
            coup_gain_military_ops = 3,
            coup_current_defcon = 3,
            coup_degrade_defcon = 1
        };
        TwilightLib.Put(coup, k_USAPlayer, k_Iran);
        TwilightLib.Put(2, k_USAPlayer);
        GameOptions.m_GameOption[0] = new GameOptions.GameOption { selectionID = k_Iran, optionText = "Iran" };
        GameOptions.m_OptionCount = 1;

        ActionPopup_Coup popup = (ActionPopup_Coup)popups.m_Popups[(int)EPopups.COUP];
        popups.SetPopup(EPopups.COUP);
        popup.UpdateDisplay(k_USAPlayer, k_Iran, 0);
        EngineHost.Step(0.1f);
        Console.WriteLine(popup.m_titleText.text);
        Console.WriteLine("Ops " + popup.m_leftText.text + ", target " + popup.m_centerText.text + ", military ops " + popup.m_rightText.text);
        Console.WriteLine(popup.m_defconText.text.Replace("\n", " "));
        for (int roll = 1; roll <= 6; roll++)
        {
            GenericInfluence outcome = popup.m_rolls[roll - 1];
            string side = outcome.m_USA.activeSelf ? "USA" : "USSR";
            Console.WriteLine("Roll " + roll + ": " + side + " " + outcome.m_amountText.text + (outcome.m_Control.activeSelf ? " (control)" : string.Empty));
        }

        popup.OnActionButtonRoll();
        var sent = TwilightLib.SelectedOptions[0];
        Console.WriteLine("Library received option " + sent.selectionID + " (" + Country.GetCountryDisplayName(sent.selectionID) + ")");

        coup.coup_die_result = die;
        TwilightLib.Put(coup, k_USAPlayer, k_Iran);
        popups.SetPopup(EPopups.COUP);
        popup.UpdateDisplay(k_USAPlayer, k_Iran, die);
        EngineHost.Step(0.1f);
        Text message = GameObject.Find("/PopupManager/ActionPopup_Coup/m_DisplayResultMessageText").GetComponent<Text>();
        Country after = GameObject.Find("/PopupManager/ActionPopup_Coup/m_DisplayResultCountryLocator/Country_Iran").GetComponent<Country>();
        Console.WriteLine("Rolled " + die + ": " + message.text + " Iran after: USSR " + after.m_InfluenceUSSR + ", USA " + after.m_InfluenceUSA);

        popup.OnActionButtonCheck();
        while (popup.gameObject.activeSelf)
        {
            EngineHost.Step(0.1f);
        }
        Console.WriteLine("Popup closed");
    }
}
