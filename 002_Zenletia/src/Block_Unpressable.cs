using UnityEngine;

/// <summary>
/// A frame block that can never be pressed, is never invisible and always reports itself as dead.
/// </summary>
public class Block_Unpressable : Block_Frame {
	public Block_Unpressable (){
	}
	public override bool IsPressable { get { return false; } }
	public override bool IsInvisible { get { return false; } }
	public override bool IsDead { get { return true; } }
}
