/*
 * Tracks how much stage time is left and reports it once per elapsed second. Update adds frame
 * time to timePassed only while the board is playing, and calls OnTickTime whenever a whole second
 * is crossed. OnTickTime first counts down any queued bonus-time segment; otherwise it reports the
 * main remaining time, drives the time-over alert and may start the bombing attack. Granted
 * seconds are kept in timeModified, which RemainTime subtracts from totalTime. Initialize must run
 * first, because it reads the stage's total time and starts polling the named repeating timers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

public class IngameTimeManager : SingletonGameobject< IngameTimeManager >
{
	const int TimeOverAlert = 7;
	const float ConsBombingTime = 4.6f;
	float timePassed = 0;
	float timeModified = 0;
	float totalTime;

	protected class AddtionalTime 
	{
		public string Name;
		public float RemainTime;
		public float TotalTime;
	}
	List< AddtionalTime > additionalTimes = new List< AddtionalTime >( );

	public class IngameTimer 
	{
		float tick;
		float nextTick;
		System.Action< float > OnTickAction;

		public IngameTimer( float tick, float delay, System.Action< float > onTickAction ) 
		{
			this.tick = tick;
			// The first tick comes after the delay plus one tick period from construction.
			nextTick = Time.time + tick + delay;
			OnTickAction = onTickAction;
		}

		void OnTick() 
		{
			if( OnTickAction != null ) {
				OnTickAction( tick );
			}
		}

		public void OnUpdate() 
		{
			if( nextTick <= Time.time ) {
				// Rescheduling from the current time instead of from nextTick lets lateness add
				// up: polled every 0.2 s, a 1 s timer fires about every 1.0 to 1.2 s.
				nextTick = Time.time + tick;
				OnTick();
			}
		}
	}

	Dictionary< string, IngameTimer > ingameTimers = new Dictionary< string, IngameTimer >();

	public delegate void OnTickTimeEventDelegate( string name, int remainTime );
	public event OnTickTimeEventDelegate OnTickTimeEvent;

	public void Initialize() 
	{
		totalTime = AlwaysOnMonoBehaviour<MapData>.instance.GetTime();
		InvokeRepeating( "ProcessTimers", 0.2f, 0.2f );
	}

	public void AdditionalTime( string name, float time )
	{
		// A segment is queued only for a named grant; either way the seconds are added to the
		// remaining time.
		if( string.IsNullOrEmpty( name ) == false ) {
			additionalTimes.Add( new AddtionalTime() {
				Name = name, 
				TotalTime = time,
				RemainTime = time
			});
		}
		AddRemainTime( time );
	}

	public void SetTimer( string name, float tick, float delay, Action< float > onTickAction ) 
	{
		// Removing first turns AddTimer's ignore-if-present rule into a replace.
		RemoveTimer( name );
		AddTimer( name, tick, delay, onTickAction );
	}

	public void AddTimer( string name, float tick, float delay, Action< float > onTickAction ) 
	{
		if( ingameTimers.ContainsKey( name ) )  {
			return;
		}
		if( onTickAction == null ) {
			return;
		}
		if( tick <= 0 ) {
			return;
		}
		ingameTimers.Add( name, new IngameTimer( tick, delay, onTickAction ) );
	}

	public void RemoveTimer( string name ) 
	{
		if( ingameTimers.ContainsKey( name )) {
			ingameTimers.Remove( name );
		}
	}

	public float TimePassed
	{
		get { return timePassed; }
	}

	public int RemainTime 
	{
		get {
			float timeLeft = totalTime;
			// Example: totalTime 60, timePassed 10.3 and timeModified -5 give ceil(54.7) = 55; the
			// result never drops below 0.
			return Mathf.Max( 0, Mathf.CeilToInt( timeLeft - ( timePassed + timeModified ) ) );
		}
	}

	void OnTickTime() 
	{
		if( additionalTimes.Count > 0 ) {
			if( SingletonGameobject< BoardController >.instance.IsPlaying ) {
				// Only the front segment counts down, one second per call while playing; later
				// segments wait their turn.
				additionalTimes[0].RemainTime--;
			}
			if( OnTickTimeEvent != null ) {
				OnTickTimeEvent( additionalTimes[0].Name, Mathf.Max( 0, Mathf.FloorToInt( additionalTimes[0].RemainTime ) ) );
			}
			// Removal comes after the event, so listeners see the segment reach 0 before the next
			// one takes over.
			if( additionalTimes[0].RemainTime <= 0 ) {
				additionalTimes.RemoveAt(0);
			}
		} else {
			int remainTime = RemainTime;
			if( OnTickTimeEvent != null ) {
				OnTickTimeEvent( null, remainTime );
			}
			SingletonGameobject< IngameUIManager >.instance.TimeOverAlert( remainTime, TimeOverAlert );
			// 이때 코알라 저승사자의 폭탄 쇼가 발동됨. 
			if( AlwaysOnMonoBehaviour< SharedData >.instance.masterNpcRemovablePairs > 0 && 
				timePassed > ConsBombingTime ) {
				SingletonGameobject< BlockManager >.instance.ConsBombingAttack();
			}
		}
	}

	public void FireOnTick() 
	{
		if( OnTickTimeEvent != null ) {
			if( AlwaysOnMonoBehaviour< MapData >.instance.StageDetailType != StageDetailType.COIN ) {
				if( additionalTimes.Count > 0 ) {
					OnTickTimeEvent( additionalTimes[0].Name, Mathf.Max( 0, Mathf.FloorToInt( additionalTimes[0].RemainTime ) ) );
				} else {
					OnTickTimeEvent( null, RemainTime );
				}
			}
		}
	}

	void AddRemainTime( float seconds )
	{	
		Zentazo.Logger.LogWarning( "AddRemainTime" + seconds );
		timeModified -= seconds;
		OnTickTime();
	}

	void ProcessTimers() 
	{
		if( SingletonGameobject< BoardController >.instance.IsPlaying ) { 
			foreach( var timer in ingameTimers ) {
				timer.Value.OnUpdate();
			}
		}
	}

	public int CurrentTimeGrade() 
	{
		// Counts thresholds passed from the start of the list: with {10, 30, 50} and 35 seconds
		// left, the grade is 2.
		int[] gradeDefinition = AlwaysOnMonoBehaviour<MapData>.instance.GetTimeGrade();
		int remainTime = RemainTime;
		int grade = 0;
		for( int i = 0; i < gradeDefinition.Length; i++ ) {
			if( remainTime < gradeDefinition[ i ] ) {
				break;
			}
			grade++;
		}
		return grade;
	}
	void Update()
	{
		if( SingletonGameobject< BoardController >.instance.IsPlaying ) {
			float oldTimePassed = timePassed;
			timePassed = timePassed + Time.deltaTime;
			
			// This is at most one call per frame, even if a long frame skips several whole
			// seconds.
			if( Mathf.FloorToInt( oldTimePassed ) != Mathf.FloorToInt( timePassed ) ) {
				OnTickTime();
			}
		}
		
		// Everything below is keyboard cheats, available only in debug builds or in game test
		// mode.
		if( !Debug.isDebugBuild && !SharedData.instance.isGameTestMode ) return;

		if( Input.GetKeyDown(KeyCode.Minus) ) {
			if( SingletonGameobject< BoardController >.instance.IsPlaying ) {
				if( Input.GetKey(KeyCode.LeftControl) ) {
					AddRemainTime( -1000 );	
				} else if( Input.GetKey(KeyCode.LeftShift) ) {
					AddRemainTime( -100 );	
				} else {
					AddRemainTime( -10 );	
				}
				OnTickTime();
			}
		}
		if( Input.GetKeyDown(KeyCode.Equals) ) {
			if( SingletonGameobject< BoardController >.instance.IsPlaying ) {
				if( Input.GetKey(KeyCode.LeftControl) ) {
					AddRemainTime( 1000 );	
				} else if( Input.GetKey(KeyCode.LeftShift) ) {
					AddRemainTime( 100 );	
				} else {
					AddRemainTime( 10 );	
				}
				OnTickTime();
			}
		}
		if( Input.GetKeyDown(KeyCode.Alpha0) ) {
			if( SingletonGameobject< BoardController >.instance.IsPlaying ) {
				MakeTimeZero();
			}
		}
	}
	#region testcode

	public void AddRemainTimeForTest( float t )
	{
		AddRemainTime( t );
		OnTickTime();
	}

	public void MakeTimeZero() 
	{
		// Because RemainTime is rounded up, the stored total can end slightly below zero, which
		// RemainTime clamps to 0.
		AddRemainTime( -RemainTime );
		OnTickTime();
	}

	#endregion
}
