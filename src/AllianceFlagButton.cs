/*
 * Flag choice button: init stores the owning popup and an index, and both click handlers pass that
 * index to the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceFlagButton : MonoBehaviour
{
  public Image fanion;
  public GameObject selected;
  public int id;
  public AlliancePopup parent;

  public void init(AlliancePopup parent, int id)
  {
    this.parent = parent;
    this.id = id;
  }

  public void changeFanion()
  {
    this.parent.changeFanion(this.id);
  }

  public void changeColor()
  {
    this.parent.changeColor(this.id);
  }
}
