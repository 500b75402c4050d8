/*
 * Hands out text boards in rotation: each request makes a board current with a NEW animation,
 * moves the previous one to NEXT and hides the one before that with HIDE. Boards come from the
 * serialized pool until it runs out, after which the hidden board is reused, so three boards
 * cycle.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryActiveBoard : MonoBehaviour
{
	[SerializeField] private List< StoryTextBoard > boards = new List< StoryTextBoard >();

	private StoryTextBoard currentBoard = null;
	private StoryTextBoard prevBoard = null;
	private StoryTextBoard emptyBoard = null; 

	public StoryTextBoard GetEmptyBoard() {
		StoryTextBoard empty = null;
		if( prevBoard != null ) {
			empty = prevBoard;
			empty.SetMoveAnimation( StoryTextBoard.MOVE.HIDE );
		}
		if( currentBoard != null ) {
			prevBoard = currentBoard;
			prevBoard.SetMoveAnimation( StoryTextBoard.MOVE.NEXT );
		}

		if( emptyBoard != null ) {
			currentBoard = emptyBoard;
		}
		else {
			// Returns null only when the pool is empty and no board has been hidden yet.
			if( boards.Count == 0 ) {
				if( empty == null ) {
					return null;
				}
				currentBoard = empty;
				empty = null;
			}
			else {
				currentBoard = boards[ 0 ];
				boards.RemoveAt( 0 );
			}
		}

		if( empty != null ) {
			emptyBoard = empty;
		}

		currentBoard.SetMoveAnimation( StoryTextBoard.MOVE.NEW );

		return currentBoard;
	}

	public StoryTextBoard GetCurrentBoard() {
		return currentBoard;
	}
}
