/*
 * Rolls each incoming treasure effect against its percentage and remembers the skill types that
 * won, so they can be applied together later. ReserveTreasureSkill records a winning type at most
 * once and makes sure the shared block effect asset is loaded. InvokeReservedSkill then walks the
 * recorded types in the order they were first reserved.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Model;
using System;

public class IngameSkillController : SingletonGameobject< IngameSkillController >
{
	GameObject treasureSkillBlockEffect;
	/// <summary>
	/// Types that passed their roll; AddTreasureSkill keeps this list free of duplicates.
	/// </summary>
	List< TreasureSkillType > reservedTreasureSkill = new List< TreasureSkillType >();
	
	public void ReserveTreasureSkill( TreasureEffect skill ) 
	{
		if( skill == null ) {
			return;
		}
		switch( skill.skillType ) {
			case TreasureSkillType.QUESTION:
				if( OK( skill.val ) ) {
					AddTreasureSkill( skill.skillType );
					LoadTreasureSkillBlockEffect();
				}
				break;
			case TreasureSkillType.BLINKING:
				if( OK( skill.val ) ) {
					AddTreasureSkill( skill.skillType );
					LoadTreasureSkillBlockEffect();
				}
				break;
		}
	}
	
	void AddTreasureSkill( TreasureSkillType type ) 
	{
		if( reservedTreasureSkill.Contains( type ) == false ) {
			reservedTreasureSkill.Add( type );
		}
	}

	void LoadTreasureSkillBlockEffect() 
	{
		if( treasureSkillBlockEffect == false ) {
			treasureSkillBlockEffect = SingletonGameobject< AssetBundleManager >.instance.LoadFrom< GameObject >( "IngameBlock", "TreasureSkillBlockEffect" );
		}
	}

	bool OK( double percent ) 
	{
		// The float overload of Range includes both ends, so a val of 100 or more always passes
		// and a val of 25 passes about a quarter of the time.
		return UnityEngine.Random.Range( 0.0f, 100.0f ) <= percent; 
	}

	public void InvokeReservedSkill( ) 
	{
		InvokeTreasureSkill();
	}

	void InvokeTreasureSkill() 
	{
		reservedTreasureSkill.ForEach( delegate(TreasureSkillType s) {
			switch( s ) {
			case TreasureSkillType.QUESTION:
				MakeQuestionNormal( 2 );
				break;
			case TreasureSkillType.BLINKING:
				MakeBlinkBlockNormal( 2 );
				break;
			}
		});
	}

	void MakeQuestionNormal( int count ) 
	{ 
	}

	void MakeBlinkBlockNormal( int count )
	{
	}
}
