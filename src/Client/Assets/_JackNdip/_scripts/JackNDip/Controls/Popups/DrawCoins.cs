/*
 * Pick-one-of-three bonus popup: a tap deals three prizes across the buttons in random order,
 * credits the one under the tapped button, and locks the buttons until the popup is enabled again.
 */
using Assets.Config;
using Assets.Helpers;
using Assets.Model.Entities;
using Assets.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DrawCoins : PopupBase
{
    public Button Button1;
    public Button Button2;
    public Button Button3;
    public Text WinText;
    public GuiManager GuiManager;

    /// <summary>
    /// Runs each time the popup is shown, restoring the 1-2-3 labels and the "?" win text that a
    /// previous pick replaced.
    /// </summary>
    public void OnEnable()
    {
        WinText.text = "?";
        Button1.GetComponentInChildren<Text>().text = "1";
        Button2.GetComponentInChildren<Text>().text = "2";
        Button3.GetComponentInChildren<Text>().text = "3";
        Button1.interactable = true;
        Button2.interactable = true;
        Button3.interactable = true;
    }

    public void OnButton1Clicked()
    {
        OnButtonClicked(1);
    }
    public void OnButton2Clicked()
    {
        OnButtonClicked(2);
    }
    public void OnButton3Clicked()
    {
        OnButtonClicked(3);
    }

    private void OnButtonClicked(int buttonNumber)
    {
        int maxBetIndex = Settings.Load<int>("MaxBetIndex", 3);
        int lines = 5;
        // Prizes scale with the player's max bet over 5 lines: a bet value of 10 gives 50, 100 and
        // 200.
        int maxBet = GlobalSettings.Instance.BetValues[maxBetIndex] * lines;
        var amounts = new List<int> { maxBet, maxBet * 2, maxBet * 4 };
        int value = 0;

        // Each button draws one remaining amount at random and removes it, so the three buttons
        // get the three amounts in random order; the clicked button's draw becomes value.
        var index = RandomHelper.RandomNumber(amounts.Count);
        if (buttonNumber == 1)
        {
            value = amounts[index];
        }
        Button1.GetComponentInChildren<Text>().text = amounts[index].ToString();
        amounts.RemoveAt(index);

        index = RandomHelper.RandomNumber(amounts.Count);
        if (buttonNumber == 2)
        {
            value = amounts[index];
        }
        Button2.GetComponentInChildren<Text>().text = amounts[index].ToString();
        amounts.RemoveAt(index);

        index = RandomHelper.RandomNumber(amounts.Count);
        if (buttonNumber == 3)
        {
            value = amounts[index];
        }
        Button3.GetComponentInChildren<Text>().text = amounts[index].ToString();
        amounts.RemoveAt(index);
        // All amounts stay revealed and the buttons stay locked until OnEnable runs again.
        Button1.interactable = false;
        Button2.interactable = false;
        Button3.interactable = false;
        WinText.text = value.ToString();
        GuiManager.AddWinningValue(value, true, false);
    }
}
