/*
 * Dialog for adding a friend: it checks a typed display name and sends a friendship request, and
 * lists the player's social-network friends who also use the app. Start subscribes to the
 * server-message and friend-added events, and OnDestroy removes both. A request swaps the add
 * button for a wait indicator, and onFriendAdded or one of three server message ids swaps it back.
 * facebookConnect starts a login and a coroutine that polls until the login ends, then rebuilds
 * the friend lines through fillFacebookFriends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class AddFriendByNameGUI : MonoBehaviour
{
  public bool startWithAutoName;
  public string autoName;
  public InputField friendName;
  public Text callbackRed;
  public GameObject callbackWait;
  public GameObject addButton;
  public GameObject connectFBButton;
  public GameObject inviteFBButton;
  public GameObject noFriendFBObject;
  public Transform facebookFriendRoot;
  public GameObject facebookFriendLine;
  private bool closeLocked;
  private bool isClosing;
  /// <summary>
  /// Lines instantiated by fillFacebookFriends, kept so that a later call can destroy them.
  /// </summary>
  private List<GameObject> fbFriends = new List<GameObject>();

  private void Start()
  {
    Events.instance.ServerMessageReceivedEvent += new Events.ServerMessageReceivedHandler(this.onServerMsg);
    Events.instance.FriendAddedEvent += new Events.FriendAddedHandler(this.onFriendAdded);
    if (this.startWithAutoName)
      this.friendName.text = this.autoName;
    this.resetMessages();
    this.addButton.SetActive(true);
    this.callbackWait.SetActive(false);
    this.fillFacebookFriends();
  }

  public void fillFacebookFriends()
  {
    // Shows one of three states: the connect button when logged out, the no-friends object when no
    // friend uses the app, or the invite button plus one line per friend.
    if (!SocialManager.instance.isLoggedOnFacebook)
    {
      this.connectFBButton.SetActive(true);
      this.inviteFBButton.SetActive(false);
      this.noFriendFBObject.SetActive(false);
    }
    else
    {
      this.connectFBButton.SetActive(false);
      if (SocialManager.instance.getFriendsUsingTheApp().Count <= 0)
      {
        this.noFriendFBObject.SetActive(true);
        this.inviteFBButton.SetActive(false);
      }
      else
      {
        this.noFriendFBObject.SetActive(false);
        this.inviteFBButton.SetActive(true);
        // Lines from an earlier call are destroyed after a 0.02 s delay before the new set is
        // built under facebookFriendRoot.
        foreach (GameObject gameObject in this.fbFriends)
          UnityEngine.Object.Destroy(gameObject, 0.02f);
        foreach (KeyValuePair<string, string> keyValuePair in SocialManager.instance.getFriendsUsingTheApp())
        {
          GameObject gameObject = UnityEngine.Object.Instantiate(this.facebookFriendLine, this.facebookFriendLine.transform.position, this.facebookFriendLine.transform.rotation) as GameObject;
          gameObject.transform.SetParent(this.facebookFriendRoot);
          gameObject.transform.localScale = Vector3.one;
          gameObject.transform.localPosition = Vector3.zero;
          // The key is matched against friendFacebookId, so the third argument is true when a
          // friendship with that id already exists.
          gameObject.GetComponent<FacebookFriendLine>().init(keyValuePair.Key, keyValuePair.Value, SocialManager.instance.friendships.Find(c => c.friendFacebookId.Equals(keyValuePair.Key)) != null);
          this.fbFriends.Add(gameObject);
        }
      }
    }
  }

  private void OnDestroy()
  {
    Events.instance.ServerMessageReceivedEvent -= new Events.ServerMessageReceivedHandler(this.onServerMsg);
    Events.instance.FriendAddedEvent -= new Events.FriendAddedHandler(this.onFriendAdded);
  }

  public void OnSubmit()
  {
    this.resetMessages();
    this.checkName();
  }

  private void resetMessages()
  {
    this.callbackRed.text = string.Empty;
  }

  private void checkName()
  {
    // The input is lower-cased before it is compared with each friendDisplayName; a match shows
    // the alreadyFriends message and sends nothing.
    if (SocialManager.instance.friendships.Find(f => f.friendDisplayName == this.friendName.text.ToLower()) != null)
    {
      this.displayMessageRed(GameLocalization.instance.Get("alreadyFriends"));
    }
    else
    {
      // Checks run in order: the length of the text as typed (at most 15 characters), then the
      // pattern on the trimmed text. The first failure shows its message and restores the add
      // button.
      if (this.friendName.text.Length <= 15)
      {
        // The pattern takes letters and digits in words split by single spaces, so "Jo 42" passes
        // while "Jo  42" and "Jo_42" fail.
        if (Regex.Match(this.friendName.text.Trim(), "^[a-zA-Z0-9]+( [a-zA-Z0-9]+)*$").Success)
        {
          // Only this path leaves the wait indicator on; onFriendAdded or onServerMsg clears it.
          ServerManager.instance.sendAddFriendshipFromDisplayName(this.friendName.text);
          this.addButton.SetActive(false);
          this.callbackWait.SetActive(true);
          return;
        }
        this.displayMessageRed(GameLocalization.instance.Get("alphanum"));
        this.callbackWait.SetActive(false);
        this.addButton.SetActive(true);
        return;
      }
      this.displayMessageRed(GameLocalization.instance.Get("playernametoolong"));
      this.callbackWait.SetActive(false);
      this.addButton.SetActive(true);
    }
  }

  private void onFriendAdded(string name)
  {
    this.callbackWait.SetActive(false);
    this.addButton.SetActive(true);
    this.friendName.text = string.Empty;
  }

  public void facebookConnect()
  {
    if (string.IsNullOrEmpty(Player.instance.properties.facebookId))
    {
      SocialManager.instance.facebookInitAndLogin();
      this.StartCoroutine(this.waitForFacebookLogin());
    }
  }

  private IEnumerator waitForFacebookLogin()
  {
    // After one frame, the login state is polled every 0.2 s until either the logged-on flag or
    // the failed flag is set.
    yield return 0;
    while (!SocialManager.instance.isLoggedOnFacebook && !SocialManager.instance.loggingFailed)
      yield return new WaitForSeconds(0.2f);
    if (!SocialManager.instance.loggingFailed)
    {
      this.connectFBButton.SetActive(false);
      this.fillFacebookFriends();
      // maxdelay counts polls, not seconds: it rises by one per 0.5 s wait, so the friend list is
      // awaited for at most ten polls, about five seconds.
      float maxdelay = 0f;
      while (SocialManager.instance.getFriendsUsingTheApp().Count <= 0 && maxdelay < 10f)
      {
        yield return new WaitForSeconds(0.5f);
        ++maxdelay;
      }
      if (SocialManager.instance.getFriendsUsingTheApp().Count > 0)
        this.fillFacebookFriends();
    }
  }

  public void fbInviteFriends()
  {
    SocialManager.instance.CallAppRequestAsFriendSelector();
  }

  private void onServerMsg(int msgId, string msg)
  {
    // Only ids 15, 16 and 17 are handled here; each maps to a key such as "ServerMessage_15", and
    // each one ends the wait state.
    if (msgId != 15 && msgId != 16 && msgId != 17)
      return;
    this.displayMessageRed(GameLocalization.instance.Get("ServerMessage_" + msgId));
    this.callbackWait.SetActive(false);
    this.addButton.SetActive(true);
  }

  public void displayMessageRed(string message)
  {
    this.callbackRed.text = message;
  }

  public void close()
  {
    // The isClosing flag means repeated calls hide the element and fire the refresh event only
    // once.
    if (this.isClosing)
      return;
    this.isClosing = true;
    GUIManager.instance.hideUIElement(this.gameObject.name, false, false);
    Events.instance.FireRefreshFriendListEvent();
  }
}
