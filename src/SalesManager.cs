/*
 * Singleton that schedules the server-side sales cleanup and maps shop item choices to
 * platform-specific store identifiers. Awake keeps the first instance and destroys later copies.
 * Start then registers cleanSales with ServerTasksManager so it joins the medium-frequency cycle.
 * Releasing the right Control key sends a clean-sales request at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine.UI;

public class SalesManager : MonoBehaviour {
	
	// The static instance of this class
	private static SalesManager mInst;
	private static Dictionary<string, int> salesCounts;

	
	#region General functions of the class

	public static SalesManager instance {
		get {
			return mInst;
		}
	}

    void Awake()
    {
		if(mInst==null) mInst=this;
		else if(mInst!=this) { Destroy(gameObject); return; }
		DontDestroyOnLoad(this);
    }

	/// <summary>
	/// The kept instance registers cleanSales as a medium-frequency routine when it starts. Registering
	/// the same name twice makes Dictionary.Add throw.
	/// </summary>
	public void Start() {
		if(mInst!=this) return;
		ServerTasksManager.instance.addRoutine("cleanSales", ServerTasksManager.RoutineFrequency.mediumFrequency);
	}

    void Update() {
        if (Input.GetKeyUp(KeyCode.RightControl))
        {
            AdministrationManager.instance.sendCleanSales();
        }
    }

	#endregion

	/// <summary>
	/// Returns the store product id for the chosen diamond pack on the user's OS, and Editor gets
	/// the Android id. Any other item name, or an OS other than Android, iOs or Editor, returns
	/// itemSelected unchanged.
	/// </summary>
	public string getFinalItemId (string itemSelected, User currentUser)
	{
		string finalId = itemSelected;
				// Each OS check is a separate if, but at most one can match because userOS equals
				// only one string.
				switch (itemSelected) {
				case "diamondPack2(1000)":
					if (currentUser.userOS.Equals ("Android")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack2";
					}
					if (currentUser.userOS.Equals ("iOs")) {
						finalId = "com.dalvelio.tropicalwars.itemdiamondpack2";
					}
					if (currentUser.userOS.Equals ("Editor")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack2";
					}
					break;
				case "diamondPack4(3400)":
					if (currentUser.userOS.Equals ("Android")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack4";
					}
					if (currentUser.userOS.Equals ("iOs")) {
						finalId = "com.dalvelio.tropicalwars.itemdiamondpack4";
					}
					if (currentUser.userOS.Equals ("Editor")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack4";
					}
					break;
				case "diamondPack3(10000)":
					if (currentUser.userOS.Equals ("Android")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack3";
					}
					if (currentUser.userOS.Equals ("iOs")) {
						finalId = "com.dalvelio.tropicalwars.itemdiamondpack3";
					}
					if (currentUser.userOS.Equals ("Editor")) {
						finalId = "itemcom.dalvelio.tropicalwars.diamondpack3";
					}
					break;
				}	
				return finalId;

	}

}
