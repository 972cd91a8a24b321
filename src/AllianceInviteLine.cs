/*
 * One pending alliance invitation: init shows the alliance name, accept and decline hand the
 * invite to the owning popup, and viewMore opens another popup set to that alliance.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceInviteLine : MonoBehaviour {
	public AllianceInvite invite;
	
	public Text allianceName;

	public AlliancePopup parentPopup;

	public void init(AlliancePopup parent, AllianceInvite invitation){
		this.parentPopup = parent;
		this.invite = invitation;

		this.allianceName.text = this.invite.allianceName;
	}

	public void accept(){
		// Without a parent popup, the click does nothing.
		if(this.parentPopup != null)
			{
			this.parentPopup.acceptInvite(this.invite);
		}
	}

	public void decline(){
		if(this.parentPopup != null)
			{
			this.parentPopup.declineInvite(this.invite);
		}
	}

	public void viewMore(){
		GameObject newPopup = GUIManager.instance.displayUIElement("AlliancePopup",true, true);
		newPopup.GetComponent<AlliancePopup>().allianceToDisplay = this.invite.allianceId;
	}
	


}
