/*
 * Shows one Friend on this object at half scale, on the "Top" sorting layer with order 500, and
 * makes it act at random intervals of 2 to 20 seconds. Setting a new friend destroys the previous
 * one first.
 */
using UnityEngine;
using Zenletia.Common;

public class StageFriendsPet : MonoBehaviour
{

	private Friend friend;

	public void RemoveFriend() {
		if ( this.friend ) {
			Destroy( this.friend.gameObject );
		}
	}

	private void DisplayFriend( string id, string ownerMid = null ) {

		this.RemoveFriend();

		var friend = Friend.Create( id, this.gameObject, ownerMid );
		if ( friend ) {
			friend.Scale = 0.5f;
			friend.Noise = false;
			friend.SetSortingLayer( "Top" );
			friend.SetSortingOrder( 500 );
			this.friend = friend;

			Invoke( "DoFriendAction", Random.Range( 2.0f, 20.0f ) );
		}
	}

	private void DoFriendAction() {
		
		// Cancels any pending call so only one timer chain exists; the next action is scheduled
		// only while the friend still exists.
		CancelInvoke( "DoFriendAction" );
		
		if ( this.friend ) {
			this.friend.DoAction( 0.0f );
			
			Invoke( "DoFriendAction", Random.Range( 2.0f, 20.0f ) );
		}
	}

	public void SetFriend( string id, string ownerMid = null ) {
		DisplayFriend( id, ownerMid );
	}
	
	public void SetOnClick( System.Action action ) {
		if ( this.friend != null ) {
			this.friend.SetOnClickFriend( ( f ) => {
				if ( action != null ) {
					action();
				}
			} );
		}
	}
}
