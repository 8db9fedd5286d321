// The host's builder of the "FortuneWheel" scene: the wheel, its arrow, Spin/Stop/Back and the day markers.
using System.Collections.Generic;
using UnityEngine;

public static class FortuneWheelScene
{
    #region Constants

    private const int RewardDaysCount = 7;

    #endregion

    #region Build

    public static void Build()
    {
        SceneKit.Camera("MainCamera");
        GameObject canvas = SceneKit.Canvas().gameObject;

        // The wheel component and its audio sit on one root object. The wheel art is a separate
        // root object, and only its transform is handed over as Wheel.
        GameObject wheelObject = SceneKit.Make("FortuneWheel");
        CFortuneWheel fortuneWheel = wheelObject.AddComponent<CFortuneWheel>();
        wheelObject.AddComponent<AudioSource>();

        SpriteRenderer wheel = SceneKit.Add<SpriteRenderer>("Wheel");
        wheel.sprite = SceneKit.Sprite("Wheel");
        fortuneWheel.Wheel = wheel.transform;

        // Spin and Stop are kept on the component so it can reach them; Back is only wired to its
        // handler.
        fortuneWheel.SpinButton = SceneKit.Button("SpinButton", canvas, fortuneWheel.OnSpinButtonClick);
        fortuneWheel.StopButton = SceneKit.Button("StopButton", canvas, fortuneWheel.OnStopButtonClick);
        SceneKit.Button("BackButton", canvas, fortuneWheel.OnExitButtonClick);

        fortuneWheel.TimeImage = SceneKit.Image("TimeImage", canvas).gameObject;
        fortuneWheel.TimeTextBg = SceneKit.Text("TimeTextBg", fortuneWheel.TimeImage);
        fortuneWheel.TimeText = SceneKit.Text("TimeText", fortuneWheel.TimeImage);
        fortuneWheel.CreditsText = SceneKit.Tmp("CreditsText", canvas);

        fortuneWheel.BackClose = SceneKit.Clip("BackClose");
        fortuneWheel.GainedReward = SceneKit.Clip("GainedReward", 1.0f);
        fortuneWheel.ButtonStartPressed = SceneKit.Clip("ButtonStartPressed");
        fortuneWheel.ButtonStopPressed = SceneKit.Clip("ButtonStopPressed");

        fortuneWheel.RewardDays = new List<GameObject>();
        // Seven markers are built in day order, so RewardDays[0] is day 1. Each shows a text like
        // "Day 3: x3" and starts inactive, so Show lists none of them until they are turned on.
        for (int day = 1; day <= RewardDaysCount; day++)
        {
            GameObject rewardDay = SceneKit.Text("RewardDay" + day, canvas, "Day " + day + ": x" + day).gameObject;
            rewardDay.SetActive(false);
            fortuneWheel.RewardDays.Add(rewardDay);
        }

        // The arrow gets a 2D collider and its own audio source, with a 0.05 s spin clip.
        GameObject arrow = SceneKit.Make("Arrow");
        CFortuneWheelArrow wheelArrow = arrow.AddComponent<CFortuneWheelArrow>();
        arrow.AddComponent<AudioSource>();
        arrow.AddComponent<BoxCollider2D>();
        wheelArrow.Spining = SceneKit.Clip("Spining", 0.05f);

        WheelPegs pegs = SceneKit.Add<WheelPegs>("WheelPegs");
        pegs.Wheel = fortuneWheel.Wheel;
        pegs.Arrow = arrow;
        // PegsCount copies RewardsCount at build time, after the wheel component has been added,
        // and the pegs share the wheel's transform and the arrow object.
        pegs.PegsCount = fortuneWheel.RewardsCount;
    }

    #endregion
}
