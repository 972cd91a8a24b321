using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cohort panel's form: a toggle for each filter, and the fields of its bounds (whole numbers,
/// or a date as day, month and year; country and deviceName are comma lists). AnalyticsBoardCohort
/// reads it into the CohortDefinition and writes it back.
/// </summary>
public class AnalyticsCohortInfos : MonoBehaviour {

	public Toggle useBattles, useCreationDate, useLastConnect, useFirstPayment, useDevice, Android, Ios, useCountry, useDeviceName, useFirstLoggingFb, useGoldMineLevel, useManaWellLevel, useFirstLoose, useShips, useGameVersion, useWorkers, useKingLevel, usePowerForce, useTownLevel, usePaymentCount, useCampainLevel, useMinimumTutoStep;

	public InputField BattlesMin, BattlesMax;
	public InputField FirstLoggingFbMin, FirstLoggingFbMax;
	public InputField GoldMineLevelMin, GoldMineLevelMax;
	public InputField ManaWellLevelMin, ManaWellLevelMax;
	public InputField FirstLooseMin, FirstLooseMax;
	public InputField ShipsMin, ShipsMax;
	public InputField GameVersionMin, GameVersionMax;
	public InputField WorkersMin, WorkersMax;
	public InputField KingLevelMin, KingLevelMax;
	public InputField PowerForceMin, PowerForceMax;
	public InputField TownLevelMin, TownLevelMax;
	public InputField PaymentCountMin, PaymentCountMax;
	public InputField CampainLevelMin, CampainLevelMax;

	public InputField PlayerCreatedMinDateDay, PlayerCreatedMinDateMonth, PlayerCreatedMinDateYear;
	public InputField PlayerCreatedMaxDateDay, PlayerCreatedMaxDateMonth, PlayerCreatedMaxDateYear;
	public InputField PlayerLastConnectMinDateDay, PlayerLastConnectMinDateMonth, PlayerLastConnectMinDateYear;
	public InputField PlayerLastConnectMaxDateDay, PlayerLastConnectMaxDateMonth, PlayerLastConnectMaxDateYear;
	public InputField FirstPaymentMinDateDay, FirstPaymentMinDateMonth, FirstPaymentMinDateYear;
	public InputField FirstPaymentMaxDateDay, FirstPaymentMaxDateMonth, FirstPaymentMaxDateYear;

	public InputField country, deviceName, minimumTutoStep;
}
