/*
 * Runs a right-scrolling chat ticker: each message is built from the ChatMessage prefab, placed at
 * or behind ChatStartTarget, and moved right every frame until it passes x 1000, then destroyed.
 * Incoming strings are queued by OnReceiveChat and parsed one per frame in Update as
 * rank:name:text. Once scrolling runs, Update appends one of three rotating stat lines whenever
 * the newest message clears the start point. Start must run first; it creates the lists and
 * enables scrolling half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour {
  private bool bWorking;
  private List< RectTransform > ChatTexts;
  private List< string > sReceivedChats;
  private int iTeam;
  private string[] sInfos;
  private int iInfoIterator;
  private Transform ChatStartTarget;
  private Sprite[] RankSprites;
  private void Start() {
    ChatTexts = new List< RectTransform >();
    sReceivedChats = new List< string >();
    ChatStartTarget = this.transform.FindChild( "ChatStartTarget" ).GetComponent< Transform >();
    iTeam = PlayerPrefs.GetInt( "team" );
    RankSprites = Resources.LoadAll<Sprite>( "Textures/Ranks01" );
    sInfos = new string[ 3 ];
    sInfos[ 0 ] = "democracy victories: 0";
    sInfos[ 1 ] = "freedom victories: 0";
    sInfos[ 2 ] = "games played: 0";
    iInfoIterator = 0;
    OnChat( "welcome to democracy vs freedom!" );
    StartCoroutine( "StartChat" );
  }

  public void SetStats( int tank_1, int tank_2, int games ) {
    sInfos[ 0 ] = "democracy victories: " + tank_1;
    sInfos[ 1 ] = "freedom victories: " + tank_2;
    sInfos[ 2 ] = "total games: " + games;
  }

  private void Update() {
    if( bWorking ) {
      RectTransform rDone = null;
      foreach( RectTransform rt in ChatTexts ) {
        Vector3 move = rt.localPosition;
        // Position minus 0.4762 of the width is used as the text's left edge; it moves at 100
        // units per second until that edge passes 1000. Only the last finished text is removed per
        // frame.
        if( rt.localPosition.x - ( rt.rect.width * 0.4762f ) < 1000.0f ) {
          move.x += Time.deltaTime * 100.0f;
          rt.localPosition = move;
        } else {
          rDone = rt;
        }
      }
      if( rDone != null ) {
        ChatTexts.Remove( rDone );
        Destroy( rDone.gameObject );
      }
      if( ChatTexts.Count > 0 ) {
        RectTransform back = ChatTexts[ ChatTexts.Count - 1 ];
        Vector3 pos = back.localPosition;
        pos.x = back.localPosition.x - ( back.rect.width * 0.4762f );
        // Appends the next stat line once the newest text's left edge passes the start target; the
        // index cycles 0, 1, 2.
        if( pos.x > ChatStartTarget.localPosition.x ) {
          OnChat( sInfos[ iInfoIterator ] );
          iInfoIterator = ( iInfoIterator + 1 ) % 3;
        }
      }
    }
    if( sReceivedChats.Count > 0 ) {
      string sMsg = sReceivedChats[ 0 ];
      sReceivedChats.RemoveAt( 0 );
      // The limit of 3 keeps colons inside the text, e.g. "12:bob:hi:there" gives rank 12, name
      // bob, text "hi:there". Unparsable messages are dropped.
      string[] split = ( sMsg ?? string.Empty ).Split( new char[] { ':' }, 3 );
      int iRankValue;
      if( split.Length >= 3 && int.TryParse( split[ 0 ], out iRankValue ) ) {
        OnChat( iRankValue, split[ 1 ], split[ 2 ] );
      }
    }
  }

  public void OnChat( string text ) {
    // Rank 0 selects the plain path: no name and a hidden rank icon.
    OnChat( 0, string.Empty, text );
  }

  public void OnReceiveChat( string message ) {
    // Messages are dropped while 10 or more texts are on screen.
    if( ChatTexts.Count < 10 ) {
      sReceivedChats.Add( message );
    }
  }

  public void OnChat( int player_rank, string player_name, string text ) {
    GameObject go = Instantiate( Resources.Load( "ChatMessage", typeof( GameObject ) ) ) as GameObject;
    float iMove = 0.0f;
    if( player_rank > 0 ) {
      if( iTeam == 1 ) {
        player_name = "<color=#808cb2>" + player_name + "</color>";
      } else if( iTeam == 2 ) {
        player_name = "<color=#c75654>" + player_name + "</color>";
      }
      text = "     " + player_name + ":  " + text;
      iMove = -5.0f;
      // Five ranks per icon: rank 12 gives floor(2.4) = 2; rank 50 or more clamps to 9.
      int iRank = (int)Mathf.Clamp( Mathf.Floor( player_rank / 5f ), 0, 9 );
      go.GetComponentInChildren< Image >().overrideSprite = RankSprites[ iRank ];
    } else {
      text = "  " + text;
      go.GetComponentInChildren<Image>().enabled = false;
    }
    string sEnd = string.Empty;
    if( iTeam == 1 ) {
      sEnd = "<color=#b75f5e>  ///</color>";
    } else if( iTeam == 2 ) {
      sEnd = "<color=#ffd93f>  ///</color>";
    }
    go.GetComponent< Text >().text = text + sEnd;
    RectTransform rt = go.GetComponent< RectTransform >();
    rt.SetParent( this.gameObject.transform, false );
    rt.localPosition = ChatStartTarget.localPosition;
    // Queues the new text behind the previous one's left edge while that edge is still left of the
    // start target; player messages get an extra 5-unit gap.
    if( ChatTexts.Count > 0 ) {
      RectTransform back = ChatTexts[ ChatTexts.Count - 1 ];
      Vector3 pos = back.localPosition;
      pos.x = back.localPosition.x - ( back.rect.width * 0.4762f );
      if( pos.x < ChatStartTarget.localPosition.x ) {
        pos.x += iMove;
        rt.localPosition = pos;
      }
    }
    ChatTexts.Add( rt );
  }

  IEnumerator StartChat() {
    yield return new WaitForSeconds( 0.5f );
    bWorking = true;
  }
}
