/*
 * Holds an icon sprite and a DecorationController reference for a boat entry.
 */
using UnityEngine;

public class ShortBattleBoatObject : MonoBehaviour {

    public UISprite icon;
    public DecorationController decoController;
}
