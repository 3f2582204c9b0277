// Stand-ins for the outside packages the scripts use, none of them served by NuGet:
// Realistic Car Controller (RCC_*), Simple Waypoint System (SWS.splineMove), DOTween (namespace only)
// and the game's ad service (AdsManager), which shows no ad here.
using System;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
	public bool canControl = true;
	public override string ToString () => canControl ? "RCC_CarControllerV3" : "RCC_CarControllerV3 (no control)";
}

public class RCC_Camera : MonoBehaviour { }

/// <summary>The shared settings asset of the car controller.</summary>
public class RCC_Settings
{
	public static readonly RCC_Settings Instance = new RCC_Settings ();
	public bool useSteeringWheelForSteering, useAccelerometerForSteering;
}

public class AdsManager
{
	public static readonly AdsManager Instance = new AdsManager ();
	public int interstitialsShown;
	public void showInterstatial ()
	{
		interstitialsShown++;
		Console.WriteLine ("ad: interstitial (stand-in, no ad shown)");
	}
}

namespace SWS
{
	/// <summary>Walks a path while enabled.</summary>
	public class splineMove : MonoBehaviour { }
}

namespace DG.Tweening { }
