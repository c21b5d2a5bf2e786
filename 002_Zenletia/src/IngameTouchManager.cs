/*
 * Turns raw input into block selection and matching on the board. Up to five touches, or the left
 * mouse button when no finger is down, are reduced to press, release and throttled drag steps,
 * then passed to ProcessTouch with a finger id. A first press selects the nearest eligible block.
 * A second press or a drag onto another block matches the pair when it is drawable and CheckMatch
 * agrees; otherwise the old selection is dropped. Hint blocks can match from one tap, hammer mode
 * spends a tap on InvokeHammer, and a release lets go of every block pressed by that finger.
 */
using UnityEngine;

public class IngameTouchManager {
	public delegate void OneBlockEventDelegate( IBlock b1 );
	public event OneBlockEventDelegate OnSelectBlock;

	public delegate void TwoBlocksEVentDelegate( IBlock b1, IBlock b2 );
	public event TwoBlocksEVentDelegate OnMismatchBlocks;

	const int MaximumTouch = 5;
	const float DRAG_TOUCH_DELTA = 20.0f;
	const float DRAG_MOUSE_DELTA = 40.0f;

	IBlock selectedBlock;
	bool dragSelected;
	Vector3 mousePressPosition;
	float dragDelta;

	public void ProcessTouches() 
	{
		int touchCount = Mathf.Min( MaximumTouch, Input.touchCount );
		for( int i = 0; i < touchCount; i++ ) {
			Touch t = Input.GetTouch( i );

			bool pressed = (t.phase == TouchPhase.Began);
			bool unpressed = (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			// Once a drag has failed for the current selection, further touch movement is ignored.
			bool moved = (!dragSelected && t.phase == TouchPhase.Moved);

			if( pressed || unpressed ) {
				dragDelta = 0.0f;
			}

			if( moved ) {
				// Movement accumulates, and each 20 units yields one drag step with the remainder
				// kept: deltas of 12 then 15 make 27, giving one step with 7 carried over.
				dragDelta += t.deltaPosition.magnitude;
				moved = (dragDelta >= DRAG_TOUCH_DELTA);
				if( moved ) {
					dragDelta -= DRAG_TOUCH_DELTA;
				}
			}

			if( pressed || unpressed || moved ) {
				ProcessTouch( pressed, unpressed, moved, t.fingerId, t.position );
			}
		}

		if( touchCount == 0 ) {
			ProcessMouse();
		} 
	}

	void ProcessMouse() 
	{
		for( int m = 0; m < 1; m++ ) {
			bool pressed = Input.GetMouseButtonDown( m );
			bool unpressed = Input.GetMouseButtonUp( m );
			bool moved = (!pressed && Input.GetMouseButton( m ));

			if( pressed ) {
				dragDelta = 0.0f;
				mousePressPosition = Input.mousePosition;
			}

			if( moved && !pressed ) {
				// Unlike touch, the mouse measures straight-line distance from the press point or
				// the last drag step, and needs 40 units.
				dragDelta = (mousePressPosition - Input.mousePosition).magnitude;
				moved = (!dragSelected && dragDelta >= DRAG_MOUSE_DELTA);
				if( moved ) {
					mousePressPosition = Input.mousePosition;
				}
			}

			if( pressed || unpressed || moved ) {
				// Mouse button m is reported as finger id -(m + 1), so the left button uses -1.
				ProcessTouch( pressed, unpressed, moved, -( m + 1 ), Input.mousePosition );
			}
		}
	}

	void ProcessTouch( bool pressed, bool unpressed, bool moved, int fingerId, Vector2 position ) 
	{
		if( unpressed ) {
			// Every block this finger pressed is released, and those still selected are covered as
			// a player selection; a release never selects anything.
			SingletonGameobject< BlockManager >.instance.FindBlocksSelectedBy( fingerId ).ForEach( t => {
				t.PressBlock( false, fingerId );
				if( t.IsSelected ) {
					SingletonGameobject< BlockManager >.instance.CoverBlock( t, BlockManager.SelectionType.ByPlayer );
				}
			});
			return;
		}

		if( pressed ) {
			IBlock touchedBlock = SingletonGameobject< BlockManager >.instance.FindNearestBlockFrom(
				position, 
				selectedBlock,
				f => { return f.IsSelected == false && f.IsDead == false && f.IsPressable; }
			);
			// Nothing happens when no block is found or when the current selection is hit again.
			if( touchedBlock == null || touchedBlock == selectedBlock || touchedBlock.IsDead ) {
				return;
			}

			//Before touch check matching block is exist!
			if( selectedBlock != null ) {
				// A valid second tap clears any hint highlight on the tapped block, releases the
				// first block and hands the pair to MatchBlocksByUser.
				if( selectedBlock.IsDrawable( touchedBlock ) && SingletonGameobject< BlockManager >.instance.CheckMatch( selectedBlock, touchedBlock ) ) {
					AlwaysOnMonoBehaviour< SoundManager >.instance.PlaySound( "se_block_select", 0.4f );
					if( touchedBlock.BlockSelectionBox != null ) {
						if( touchedBlock.BlockSelectionBox is BlockHintBox ) {
							SingletonGameobject< BlockManager >.instance.HideSelection( BlockManager.SelectionType.ByHint );
						} else if( touchedBlock.BlockSelectionBox is BlockAutoHintBox ) {
							SingletonGameobject< BlockManager >.instance.HideSelection( BlockManager.SelectionType.ByAutoHint );
						}
					}
					if( selectedBlock.IsPressed ) {
						selectedBlock.PressBlock( false, fingerId );
					}
					SingletonGameobject< BlockManager >.instance.MatchBlocksByUser( BlockKilledBy.Player, selectedBlock, touchedBlock );
					selectedBlock = null;
					return;
				}

				// A pair that fails the match test shakes only when each reports IsSame toward the
				// other. Either way the old selection is dropped, and the tapped block is then
				// checked as a new selection.
				if( selectedBlock.IsSame( touchedBlock ) && touchedBlock.IsSame( selectedBlock ) ) {
					selectedBlock.Shake( );
					touchedBlock.Shake( );
				}
				selectedBlock.DeselectBlock();
				selectedBlock = null;
			}

			// A tapped hint or auto-hint block matches with a living partner in the same kind of
			// box. Once a partner exists, the tap ends here even if CheckMatch refuses; without
			// one, it falls through to normal selection. An unselected block with a selection box
			// never reaches the hammer check.
			if( touchedBlock.BlockSelectionBox != null && touchedBlock.IsSelected == false ) {
				IBlock matchingBlock = null;
				if( touchedBlock.BlockSelectionBox is BlockHintBox ) {
					matchingBlock = touchedBlock.MatchableBlocks.Find( t => { return t.IsDead == false && t.BlockSelectionBox != null && t.BlockSelectionBox is BlockHintBox; } );
					if( matchingBlock != null ) {
						if( SingletonGameobject< BlockManager >.instance.CheckMatch( touchedBlock, matchingBlock ) ) {
							SingletonGameobject< BlockManager >.instance.MatchBlocksByUser( BlockKilledBy.Hint, touchedBlock, matchingBlock );
						}
						return;
					}
				} 

				if( touchedBlock.BlockSelectionBox is BlockAutoHintBox ) {
					matchingBlock = touchedBlock.MatchableBlocks.Find( t => { return t.IsDead == false && t.BlockSelectionBox != null && t.BlockSelectionBox is BlockAutoHintBox; } );
					if( matchingBlock != null ) {
						if( SingletonGameobject< BlockManager >.instance.CheckMatch( touchedBlock, matchingBlock ) ) {
							SingletonGameobject< BlockManager >.instance.MatchBlocksByUser( BlockKilledBy.AutoHint, touchedBlock, matchingBlock );
						}
						return;
					}
				} 

			} else if( SingletonGameobject< BlockManager >.instance.HammerMode ) {
				if( SingletonGameobject< BlockManager >.instance.InvokeHammer( touchedBlock ) ) {
					return;
				}
				// A hammer that cannot act still consumes the tap, with a shake and no selection.
				touchedBlock.Shake( );
				return;
			}

			SoundManager.instance.Play( "se_block_select" );
			touchedBlock.PressBlock( true, fingerId );
			selectedBlock = touchedBlock;
			// Resetting this allows one drag attempt from the new selection.
			dragSelected = false;
		} else {
			if( moved && selectedBlock != null && dragSelected == false ) {
				IBlock touchedBlock = SingletonGameobject< BlockManager >.instance.FindNearestBlockFrom( position, selectedBlock, f => f.IsSelected == false && f.IsPressable );
				if( touchedBlock == null || touchedBlock == selectedBlock || touchedBlock.IsDead ) {
					return;
				}
				
				//Drag touch check matching block is exist!
				if( selectedBlock.IsDrawable( touchedBlock ) && SingletonGameobject< BlockManager >.instance.CheckMatch( selectedBlock, touchedBlock ) ) {
					if( selectedBlock.IsPressed ) {
						selectedBlock.PressBlock( false, fingerId );
					}
					SingletonGameobject< BlockManager >.instance.MatchBlocksByUser( BlockKilledBy.Player, selectedBlock, touchedBlock );
					selectedBlock = null;
				} else {
					// A failed drag is not retried until a new block is selected.
					dragSelected = true;
				}
			}
		}
	}

	public void DeselectBlock()
	{
		if( selectedBlock != null ) {
			selectedBlock.DeselectBlock( );
			selectedBlock = null;
		}
	}


}
