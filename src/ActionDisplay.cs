/*
 * Serializable entry pairing an ActionSession action with a name, sprite and diamond flag, plus a
 * settable displayed flag.
 */
using System;
using UnityEngine;



[Serializable]
public class ActionDisplay
{
    public string name;
    public ActionSession.Actions action;
    public Sprite sprite;
    public bool isDiamondAction;
    public bool displayed;

    public void setDisplay(bool displayed)
    {
        this.displayed = displayed;
    }

    public bool isDisplayed()
    {
        return displayed;
    }
}
