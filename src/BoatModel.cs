using UnityEngine;

/// <summary>
/// The 3D model of a boat. Its sails show the side the boat sails for: a texture (alliance flag,
/// faction sail or campaign sail) and a colour.
/// </summary>
public class BoatModel : MonoBehaviour
{
	// Sail meshes: each takes the sail texture and colour.
	public Renderer[] sails = new Renderer[0];

	/// <summary>
	/// The player's boats carry the player's alliance flag when the player is in an alliance other
	/// than the newcomers' one, else the faction's default sail (-1 - factionId). Other boats keep
	/// their sail and take the team colour.
	/// </summary>
	public void setSails(TeamLayerManager.Hostility team)
	{
		Color color = BoatsManager.instance.getTeamColor(team);
		if (team == TeamLayerManager.Hostility.Friendly) {
			int sailIndex = -1 * (Player.instance.userData.factionId + 1);
			Alliance alliance = AllianceManager.instance.alliance;
			if (alliance != null && !string.IsNullOrEmpty(alliance.name) && !alliance.name.Equals("newPlayersArchipel")) {
				sailIndex = alliance.pictoIndex;
			}
			setForceSails(color, sailIndex, true);
		} else {
			foreach (Renderer sail in sails) {
				sail.material.color = color;
			}
		}
	}

	/// <summary>
	/// With allianceSails, sailIndex picks an alliance flag, or when negative a default sail
	/// (BoatsManager.getBoatSails). Otherwise it is the id of a campaign sail (BoatsManager.getSails),
	/// which also gives the texture offset; an unknown id keeps the texture and only colours it.
	/// </summary>
	public void setForceSails(Color color, int sailIndex, bool allianceSails)
	{
		Texture2D texture = null;
		SailObject campaignSail = null;
		if (allianceSails) {
			texture = BoatsManager.instance.getBoatSails(sailIndex);
		} else {
			campaignSail = BoatsManager.instance.getSails(sailIndex);
			if (campaignSail != null)
				texture = campaignSail.texture;
		}

		foreach (Renderer sail in sails) {
			if (texture != null)
				sail.material.mainTexture = texture;
			if (campaignSail != null)
				sail.material.mainTextureOffset = campaignSail.offsetTexture;
			sail.material.color = color;
		}
	}

	/// <summary>
	/// An opponent's boat with sails of its own (a campaign level's enemy sail).
	/// </summary>
	public void setForceEnemySails(Color color, int sailIndex, bool allianceSails)
	{
		setForceSails(color, sailIndex, allianceSails);
	}

	/// <summary>
	/// A rival in an alliance (or a bot): the alliance's flag and colour.
	/// </summary>
	public void setEnemySailsByAlliance(Color color, int pictoIndex, bool allianceSails)
	{
		setForceSails(color, pictoIndex, allianceSails);
	}

	/// <summary>
	/// A rival in no alliance: the default sail of its faction (-1 - factionId), in the neutral colour.
	/// </summary>
	public void setEnemySailsByFaction(int factionId, bool allianceSails)
	{
		setForceSails(BoatsManager.instance.NeutralColor, -1 * (factionId + 1), allianceSails);
	}
}
