/*
 * Scores an optional per-level arrangement goal by checking which plant type sits in each numbered
 * slot of the current scene. CurrentResult picks the checker named bd_ followed by the loaded
 * level name and runs it by reflection; a level without such a method scores Neutral. Each checker
 * gathers its rows with Find, returns Neutral until AreAllPlanted holds for every row it gathered,
 * and then compares PlantType strings to return Complete or Fail. Nothing is stored between calls,
 * so the result is recomputed from the scene every time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// All members are static, and each checker must stay public, static and parameterless, because
/// CurrentResult finds it by name with GetMethod and invokes it with no target and no arguments.
/// </summary>
public class BonusDesignGoals {
	public static BonusResult CurrentResult(){
		// GetMethod with only a name finds public members, so the checker for a level must be
		// spelled exactly bd_ plus the level name; a private or misspelled one is not found and
		// the level falls through to Neutral.
		MethodInfo mi = typeof(BonusDesignGoals).GetMethod("bd_" + Application.loadedLevelName);
		if(mi != null){
			// The checker's return value is turned into its name with ToString and parsed back
			// into BonusResult; Invoke gets null for both the target and the arguments because
			// checkers are static and take none.
			return (BonusResult)Enum.Parse(typeof(BonusResult),mi.Invoke(null, null).ToString());
		} else {
			// A level with no checker has no goal, so it reports Neutral, the same value a checker
			// gives while slots are still empty.
			return BonusResult.Neutral;
		}
	}
	
	/// <summary>
	/// Builds a row from objects named name+1 through name+count, e.g. Find("PotAPlant",3) looks up
	/// PotAPlant1, PotAPlant2 and PotAPlant3 in that order; a count of zero or less gives an empty
	/// list.
	/// </summary>
	public static List<Plant> Find(string name, int count){
		List<Plant> res = new List<Plant>();
		// The suffix runs from 1 to count inclusive, so slot numbers are one-based, matching the
		// numbers the checkers pass to ByID.
		for(int i = 1; i < count+1; i++){
			GameObject o = GameObject.Find(name + i);
			// Names not present in the scene are skipped rather than added as null, so the list
			// can end up shorter than count.
			if( o != null ){
				res.Add( o.GetComponent<Plant>() );
			}
		}
		return res;
	}
	
	/// <summary>
	/// Returns false at the first plant whose FrameAssist is on frame zero. A plant without a
	/// FrameAssist is not checked and counts as planted, and an empty list returns true.
	/// </summary>
	public static bool AreAllPlanted(List<Plant> plants){
		foreach(Plant p in plants){
			FrameAssist f = p.GetComponent<FrameAssist>();
			if( f != null ){
				if( f.Frame == 0 ){ //не посажено - т.е. Frame=0
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Needs exact types, not just a pattern: slots 1 and 3 must hold PotAPlant2 and slot 2
	/// PotAPlant1; any other filled arrangement fails.
	/// </summary>
	public static BonusResult bd_a02(){		
		List<Plant> list = Find("PotAPlant",3);
		// While any pot is unplanted the goal is undecided, so Neutral is returned instead of
		// Fail; every checker below opens with the same guard over all the rows it gathered.
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		if( (list.ByID(1).PlantType=="PotAPlant2") && (list.ByID(2).PlantType=="PotAPlant1") && (list.ByID(3).PlantType=="PotAPlant2") ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	/// <summary>
	/// Each row of four must form two matching pairs, slots 1-2 and 3-4; the two pairs are never
	/// compared, so they may hold the same type or different types.
	/// </summary>
	public static BonusResult bd_a03(){
		List<Plant> list1 = Find("PotAPlant",4);
		List<Plant> list2 = Find("BedAPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		if(
			list1.ByID(1).PlantType == list1.ByID(2).PlantType &&
			list1.ByID(3).PlantType == list1.ByID(4).PlantType &&
			list2.ByID(1).PlantType == list2.ByID(2).PlantType &&
			list2.ByID(3).PlantType == list2.ByID(4).PlantType
		){
				return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	/// <summary>
	/// Only neighbours are compared, so a type may repeat at a distance: A,B,A,B,A completes, while
	/// A,A,B,C,D fails on slots 1 and 2.
	/// </summary>
	public static BonusResult bd_a04(){
		List<Plant> list = Find("WaterAPlant",5);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		if(
			list.ByID(1).PlantType != list.ByID(2).PlantType &&
			list.ByID(2).PlantType != list.ByID(3).PlantType &&
			list.ByID(3).PlantType != list.ByID(4).PlantType &&
			list.ByID(4).PlantType != list.ByID(5).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}

	/// <summary>
	/// The four waters must all be one type; the beds only need the pairs 1-2 and 3-4 to match.
	/// </summary>
	public static BonusResult bd_a05(){
		List<Plant> list1 = Find("WaterAPlant",4);
		List<Plant> list2 = Find("BedAPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		if(
			list1.ByID(1).PlantType == list1.ByID(2).PlantType &&
			list1.ByID(2).PlantType == list1.ByID(3).PlantType &&
			list1.ByID(3).PlantType == list1.ByID(4).PlantType &&
			list2.ByID(1).PlantType == list2.ByID(2).PlantType &&
			list2.ByID(3).PlantType == list2.ByID(4).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}	

	/// <summary>
	/// Both rows are read as consecutive pairs, two in the pots and three in the beds, and each
	/// pair must match; pairs are not compared with one another.
	/// </summary>
	public static BonusResult bd_a06(){
		List<Plant> list1 = Find("PotAPlant",4);
		List<Plant> list2 = Find("BedAPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		if(
			list1.ByID(1).PlantType == list1.ByID(2).PlantType &&
			list1.ByID(3).PlantType == list1.ByID(4).PlantType &&
			list2.ByID(1).PlantType == list2.ByID(2).PlantType &&
			list2.ByID(3).PlantType == list2.ByID(4).PlantType &&
			list2.ByID(5).PlantType == list2.ByID(6).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	/// <summary>
	/// Slots 1 to 10 must share one type and slots 11 to 14 another; the last test, slot 1 against
	/// slot 14, is what forces the two groups to differ.
	/// </summary>
	public static BonusResult bd_b01(){
		List<Plant> list = Find("PotBPlant",14);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		if(
			list.ByID(1).PlantType == list.ByID(2).PlantType && list.ByID(2).PlantType == list.ByID(3).PlantType && list.ByID(3).PlantType == list.ByID(4).PlantType &&
			list.ByID(4).PlantType == list.ByID(5).PlantType && list.ByID(5).PlantType == list.ByID(6).PlantType && list.ByID(6).PlantType == list.ByID(7).PlantType &&
			list.ByID(7).PlantType == list.ByID(8).PlantType && list.ByID(8).PlantType == list.ByID(9).PlantType && list.ByID(9).PlantType == list.ByID(10).PlantType &&
			list.ByID(11).PlantType == list.ByID(12).PlantType && list.ByID(12).PlantType == list.ByID(13).PlantType && list.ByID(13).PlantType == list.ByID(14).PlantType &&
			list.ByID(1).PlantType != list.ByID(14).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	/// <summary>
	/// Water slots 1-3 must read A,B,A and slots 4-6 C,D,C; bed slots 1-4 must match and slot 5
	/// must differ. Example: waters A,B,A,A,C,A with beds X,X,X,X,Y completes.
	/// </summary>
	public static BonusResult bd_b02(){
		List<Plant> list1 = Find("BedBPlant",5);
		List<Plant> list2 = Find("WaterBPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		if( 
			(
			 list2.ByID(1).PlantType == list2.ByID(3).PlantType && list2.ByID(2).PlantType != list2.ByID(3).PlantType && 
			 list2.ByID(4).PlantType == list2.ByID(6).PlantType && list2.ByID(5).PlantType != list2.ByID(6).PlantType
			)
			&&
		   (
			 list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(2).PlantType == list1.ByID(3).PlantType && 
			 list1.ByID(3).PlantType == list1.ByID(4).PlantType && list1.ByID(4).PlantType != list1.ByID(5).PlantType
		   )
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	/// <summary>
	/// The nine beds are taken as three triples, 1-3, 4-6 and 7-9, and all three pairs inside a
	/// triple are compared, so each triple needs three different types.
	/// </summary>
	public static BonusResult bd_b03(){
		List<Plant> list = Find("BedBPlant",9);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		if(
		    list.ByID(1).PlantType != list.ByID(2).PlantType && list.ByID(2).PlantType != list.ByID(3).PlantType && list.ByID(3).PlantType != list.ByID(1).PlantType &&
			list.ByID(4).PlantType != list.ByID(5).PlantType && list.ByID(5).PlantType != list.ByID(6).PlantType && list.ByID(6).PlantType != list.ByID(4).PlantType &&
			list.ByID(7).PlantType != list.ByID(8).PlantType && list.ByID(8).PlantType != list.ByID(9).PlantType && list.ByID(9).PlantType != list.ByID(7).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b04(){
		List<Plant> list1 = Find("WaterBPlant",5);
		List<Plant> list2 = Find("SpecialBPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// The water row must read like A,A,B,B,B: slots 1-2 match, slots 3-5 match, and slot 1
		// differs from slot 5.
		if(
		   	list1.ByID(1).PlantType == list1.ByID(2).PlantType &&
		   	list1.ByID(3).PlantType == list1.ByID(4).PlantType && list1.ByID(4).PlantType == list1.ByID(5).PlantType &&
		   	list1.ByID(1).PlantType != list1.ByID(5).PlantType 				
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b06(){
		List<Plant> list1 = Find("PotBPlant",4);
		List<Plant> list2 = Find("WaterBPlant",4);
		List<Plant> list3 = Find("SpecialBPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) ){
			return BonusResult.Neutral;
		}
		
		// Each row of four must alternate two different types, A,B,A,B; the rows are checked alike
		// but need not share types.
		if( 
		   list2.ByID(1).PlantType == list2.ByID(3).PlantType && list2.ByID(2).PlantType == list2.ByID(4).PlantType && list2.ByID(1).PlantType != list2.ByID(2).PlantType && 
		   list3.ByID(1).PlantType == list3.ByID(3).PlantType && list3.ByID(2).PlantType == list3.ByID(4).PlantType && list3.ByID(1).PlantType != list3.ByID(2).PlantType && 
		   list1.ByID(1).PlantType == list1.ByID(3).PlantType && list1.ByID(2).PlantType == list1.ByID(4).PlantType && list1.ByID(1).PlantType != list1.ByID(2).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b07(){
		List<Plant> list1 = Find("PotBPlant",6);
		List<Plant> list2 = Find("BedBPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// Each row of six must form three matching pairs whose three types all differ, e.g.
		// A,A,B,B,C,C.
		if( 
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(3).PlantType == list1.ByID(4).PlantType && list1.ByID(5).PlantType == list1.ByID(6).PlantType && 
		   list1.ByID(1).PlantType != list1.ByID(3).PlantType && list1.ByID(3).PlantType != list1.ByID(5).PlantType && list1.ByID(1).PlantType != list1.ByID(5).PlantType && 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType && list2.ByID(5).PlantType == list2.ByID(6).PlantType && 
		   list2.ByID(1).PlantType != list2.ByID(3).PlantType && list2.ByID(1).PlantType != list2.ByID(5).PlantType && list2.ByID(3).PlantType != list2.ByID(5).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b08(){
		List<Plant> list = Find("SpecialBPlant",6);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// Counts the six plants by type; anything that is neither SpecialBPlant1 nor
		// SpecialBPlant2 lands in cnt3.
		int cnt1 = 0;
		int cnt2 = 0;
		int cnt3 = 0;
		for(int i = 1; i <= 6; i++){
			if( list.ByID(i).PlantType == "SpecialBPlant1" ){ cnt1++; } 
			else if( list.ByID(i).PlantType == "SpecialBPlant2" ){ cnt2++; }
			else { cnt3++; }
		}
		// Every type must appear at least once.
		if( cnt1==0 || cnt2==0 || cnt3==0 ){ return BonusResult.Fail; }
		
		// Three non-zero counts that add up to six and all differ can only be 1, 2 and 3 in some
		// order, so e.g. 2,2,2 or 4,1,1 fail.
		if( cnt1 != cnt2 && cnt2 != cnt3 && cnt3 != cnt1 ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b09(){
		List<Plant> list1 = Find("BedBPlant",5);
		List<Plant> list2 = Find("WaterBPlant",5);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// cnt1 to cnt3 count the beds by type and cnt4 to cnt6 the waters; any type not named in
		// the tests falls into cnt3 or cnt6.
		int cnt1 = 0;
		int cnt2 = 0;
		int cnt3 = 0;
		int cnt4 = 0;
		int cnt5 = 0;
		int cnt6 = 0;
		for(int i = 1; i <= 5; i++){
			if( list1.ByID(i).PlantType == "BedBPlant1" ){ cnt1++; } 
			else if( list1.ByID(i).PlantType == "BedBPlant2" ){ cnt2++; }
			else { cnt3++; }
			if( list2.ByID(i).PlantType == "WaterBPlant1" ){ cnt4++; } 
			else if( list2.ByID(i).PlantType == "WaterBPlant2" ){ cnt5++; }
			else { cnt6++; }
		}
		
		// The product is positive only when all six counts are non-zero, so each row needs at
		// least one of each of its three types; beds 3,1,1 pass but 3,2,0 fails. No count exceeds
		// 5, so the product stays small.
		if( cnt1*cnt2*cnt3*cnt4*cnt5*cnt6 > 0 ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_b10(){
		List<Plant> list1 = Find("PotBPlant",6);
		List<Plant> list2 = Find("WaterBPlant",4);
		List<Plant> list3 = Find("SpecialBPlant",8);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) ){
			return BonusResult.Neutral;
		}
		
		// All six pots must match and all four waters must match; the eight specials are checked
		// partly here and partly in the inner test, with slot 3 linking the two halves. The three
		// rows need not share a type.
		if( 
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(2).PlantType == list1.ByID(3).PlantType && list1.ByID(3).PlantType == list1.ByID(4).PlantType &&
		   list1.ByID(4).PlantType == list1.ByID(5).PlantType && list1.ByID(5).PlantType == list1.ByID(6).PlantType && 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(2).PlantType == list2.ByID(3).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType &&
		   list3.ByID(1).PlantType == list3.ByID(2).PlantType && list3.ByID(2).PlantType == list3.ByID(3).PlantType 
		){
			if(
			   list3.ByID(3).PlantType == list3.ByID(4).PlantType &&
			   list3.ByID(4).PlantType == list3.ByID(5).PlantType && list3.ByID(5).PlantType == list3.ByID(6).PlantType &&
			   list3.ByID(6).PlantType == list3.ByID(7).PlantType && list3.ByID(7).PlantType == list3.ByID(8).PlantType
			){
				return BonusResult.Complete;
			} else {
				return BonusResult.Fail;
			}
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c01(){		
		List<Plant> list = Find("WoodCPlant",4);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// Each WoodCPlant1 adds one and any other type subtracts one, so cnt ends at 4 when all
		// four are WoodCPlant1, -4 when none are, and 0 when exactly two are; a 3-1 split gives 2
		// or -2 and fails.
		int cnt = 0;
		for(int i = 1; i <= 4; i++){
			if( list.ByID(i).PlantType == "WoodCPlant1" ){ cnt++; } 
			else { cnt--; }
		}
		if( cnt==0 || cnt==4 || cnt==-4 ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c02(){		
		List<Plant> list1 = Find("PotCPlant",2);
		List<Plant> list2 = Find("RockCPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// The two pots must differ; the rocks must form pairs 1-2 and 3-4 of two different types,
		// e.g. A,A,B,B.
		if( 
		   list1.ByID(1).PlantType != list1.ByID(2).PlantType && 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType &&
		   list2.ByID(3).PlantType == list2.ByID(4).PlantType && 
		   list2.ByID(1).PlantType != list2.ByID(3).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c03(){
		List<Plant> list1 = Find("RockCPlant",3);
		List<Plant> list2 = Find("WoodCPlant",3);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// In both rows of three, all three types must be different.
		if(
		   list1.ByID(1).PlantType != list1.ByID(2).PlantType && list1.ByID(2).PlantType != list1.ByID(3).PlantType && list1.ByID(3).PlantType != list1.ByID(1).PlantType &&
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType && list2.ByID(2).PlantType != list2.ByID(3).PlantType && list2.ByID(3).PlantType != list2.ByID(1).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c04(){
		List<Plant> list = Find("PotCPlant",18);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// The eighteen pots are read as six triples, each of which must be uniform; within each
		// couple of triples (1-3 with 4-6, 7-9 with 10-12, 13-15 with 16-18) the two types must
		// differ, while separate couples are not compared.
		if(
			list.ByID(1).PlantType == list.ByID(2).PlantType && list.ByID(2).PlantType == list.ByID(3).PlantType &&
			list.ByID(4).PlantType == list.ByID(5).PlantType && list.ByID(5).PlantType == list.ByID(6).PlantType &&
			list.ByID(1).PlantType != list.ByID(4).PlantType &&
			list.ByID(7).PlantType == list.ByID(8).PlantType && list.ByID(8).PlantType == list.ByID(9).PlantType &&
			list.ByID(10).PlantType == list.ByID(11).PlantType && list.ByID(11).PlantType == list.ByID(12).PlantType &&
			list.ByID(7).PlantType != list.ByID(10).PlantType &&
			list.ByID(13).PlantType == list.ByID(14).PlantType && list.ByID(14).PlantType == list.ByID(15).PlantType &&
			list.ByID(16).PlantType == list.ByID(17).PlantType && list.ByID(17).PlantType == list.ByID(18).PlantType &&
			list.ByID(13).PlantType != list.ByID(16).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c06(){
		List<Plant> list = Find("BedCPlant",12);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// Six consecutive pairs must each match; different pairs may repeat a type.
		if(
		   list.ByID(1).PlantType == list.ByID(2).PlantType &&
		   list.ByID(3).PlantType == list.ByID(4).PlantType &&
		   list.ByID(5).PlantType == list.ByID(6).PlantType &&
		   list.ByID(7).PlantType == list.ByID(8).PlantType &&
		   list.ByID(9).PlantType == list.ByID(10).PlantType &&
		   list.ByID(11).PlantType == list.ByID(12).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c07(){
		List<Plant> list1 = Find("BedCPlant",4);
		List<Plant> list2 = Find("WoodCPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		// In both rows, pairs 1-2 and 3-4 must each hold two different types.
		if( 
		   list1.ByID(1).PlantType != list1.ByID(2).PlantType &&
		   list1.ByID(3).PlantType != list1.ByID(4).PlantType &&
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType &&
		   list2.ByID(3).PlantType != list2.ByID(4).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c08(){
		List<Plant> list1 = Find("PotCPlant",9);
		List<Plant> list2 = Find("RockCPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		// base1 is set by the rock row and base2 by the pot row; each flag can be set by either of
		// two layouts, and Complete needs both flags true.
		bool base2 = false;
		bool base1 = false;
		// First rock layout: pairs 1-2 and 3-4 of different types, A,A,B,B.
		if( 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType &&
		   list2.ByID(3).PlantType == list2.ByID(4).PlantType &&
		   list2.ByID(1).PlantType != list2.ByID(3).PlantType 
		){
			base1 = true;
		}
		// Second rock layout: alternation A,B,A,B.
		if( 
		   list2.ByID(1).PlantType == list2.ByID(3).PlantType &&
		   list2.ByID(2).PlantType == list2.ByID(4).PlantType &&
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType 
		){
			base1 = true;
		}
		
		// First pot layout: slots 1-3, 4-6 and 7-9 each uniform, with neighbouring groups
		// differing; groups 1-3 and 7-9 are not compared, so A,A,A,B,B,B,A,A,A passes.
		if(
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(2).PlantType == list1.ByID(3).PlantType &&
		   list1.ByID(4).PlantType == list1.ByID(5).PlantType && list1.ByID(5).PlantType == list1.ByID(6).PlantType &&
		   list1.ByID(7).PlantType == list1.ByID(8).PlantType && list1.ByID(8).PlantType == list1.ByID(9).PlantType &&
		   list1.ByID(1).PlantType != list1.ByID(4).PlantType && list1.ByID(4).PlantType != list1.ByID(7).PlantType
		){
			base2 = true;
		}
		// Second pot layout: every third slot matches (1,4,7; 2,5,8; 3,6,9) and slot 2 differs
		// from slots 1 and 3, e.g. A,B,C,A,B,C,A,B,C.
		if(
		    list1.ByID(1).PlantType == list1.ByID(4).PlantType && list1.ByID(4).PlantType == list1.ByID(7).PlantType &&
		    list1.ByID(2).PlantType == list1.ByID(5).PlantType && list1.ByID(5).PlantType == list1.ByID(8).PlantType &&
		    list1.ByID(3).PlantType == list1.ByID(6).PlantType && list1.ByID(6).PlantType == list1.ByID(9).PlantType &&
		    list1.ByID(1).PlantType != list1.ByID(2).PlantType && list1.ByID(2).PlantType != list1.ByID(3).PlantType
		){
			base2 = true;
		} 
		
		if( base1 == true && base2 == true ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_c10(){
		List<Plant> list1 = Find("PotCPlant",3);
		List<Plant> list2 = Find("BedCPlant",3);
		List<Plant> list3 = Find("RockCPlant",3);
		List<Plant> list4 = Find("WoodCPlant",3);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) || !AreAllPlanted(list4) ){
			return BonusResult.Neutral;
		}
		
		// Each of the four rows of three must hold three different types.
		if( 
		   list1.ByID(1).PlantType != list1.ByID(2).PlantType && list1.ByID(2).PlantType != list1.ByID(3).PlantType && list1.ByID(3).PlantType != list1.ByID(1).PlantType &&
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType && list2.ByID(2).PlantType != list2.ByID(3).PlantType && list2.ByID(3).PlantType != list2.ByID(1).PlantType &&
		   list3.ByID(1).PlantType != list3.ByID(2).PlantType && list3.ByID(2).PlantType != list3.ByID(3).PlantType && list3.ByID(3).PlantType != list3.ByID(1).PlantType &&
		   list4.ByID(1).PlantType != list4.ByID(2).PlantType && list4.ByID(2).PlantType != list4.ByID(3).PlantType && list4.ByID(3).PlantType != list4.ByID(1).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_d01(){
		List<Plant> list = Find("WaterDPlant",6);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// Slots 1-3 must share one type and slots 4-6 a different one.
		if(
		   list.ByID(1).PlantType == list.ByID(2).PlantType && list.ByID(2).PlantType == list.ByID(3).PlantType &&
		   list.ByID(4).PlantType == list.ByID(5).PlantType && list.ByID(5).PlantType == list.ByID(6).PlantType &&
		   list.ByID(1).PlantType != list.ByID(4).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_d02(){
		List<Plant> list1 = Find("PotDPlant",6);
		List<Plant> list2 = Find("BedDPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		int res1 = 0;
		int res2 = 0;
		int res3 = 0;
		int res4 = 0;
		for(int i = 1; i <= 6; i++){
			// In each row, res1 or res3 counts the type-1 plants and res2 or res4 everything else.
			if( list1.ByID(i).PlantType == "PotDPlant1" ){ res1++; } else { res2++; }
			if( list2.ByID(i).PlantType == "BedDPlant1" ){ res3++; } else { res4++; }
		}
		// A row's two counts add up to six, so they are both even or both odd: 2 and 4, or 0 and
		// 6, pass, while 3 and 3, or 1 and 5, fail.
		if( res1%2==0 && res2%2==0 && res3%2==0 && res4%2==0 ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_d03(){
		List<Plant> list1 = Find("PotDPlant",6);
		List<Plant> list2 = Find("SpecialDPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// First layout: three matching pairs in both rows. If it fails, the second layout is tried
		// instead.
		if(
			list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(3).PlantType == list1.ByID(4).PlantType && list1.ByID(5).PlantType == list1.ByID(6).PlantType && 
			list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType && list2.ByID(5).PlantType == list2.ByID(6).PlantType
		){
			return BonusResult.Complete;
		} else {
			// Second layout: slot 5 repeats slot 1 and slot 6 repeats slot 2 in both rows; slots 3
			// and 4 are not looked at here.
			if( list1.ByID(1).PlantType == list1.ByID(5).PlantType && list1.ByID(2).PlantType == list1.ByID(6).PlantType &&
				 list2.ByID(1).PlantType == list2.ByID(5).PlantType && list2.ByID(2).PlantType == list2.ByID(6).PlantType
			){
				return BonusResult.Complete;
			} else {
				return BonusResult.Fail;
			}
		}
	}
	
	public static BonusResult bd_d04(){
		List<Plant> list1 = Find("BedDPlant",4);
		List<Plant> list2 = Find("WaterDPlant",4);
		List<Plant> list3 = Find("SpecialDPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) ){
			return BonusResult.Neutral;
		}
		
		// Each row of four must repeat with period two, slot 3 matching slot 1 and slot 4 matching
		// slot 2; slots 1 and 2 are not compared, so A,A,A,A also passes.
		if(
			list1.ByID(1).PlantType == list1.ByID(3).PlantType && list1.ByID(2).PlantType == list1.ByID(4).PlantType && 
			list2.ByID(1).PlantType == list2.ByID(3).PlantType && list2.ByID(2).PlantType == list2.ByID(4).PlantType && 
			list3.ByID(1).PlantType == list3.ByID(3).PlantType && list3.ByID(2).PlantType == list3.ByID(4).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_d06(){
		List<Plant> list1 = Find("WaterDPlant",4);
		List<Plant> list2 = Find("SpecialDPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// Pairs 1-2 and 3-4 must match in both rows.
		if(
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(3).PlantType == list1.ByID(4).PlantType && 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}		
	}
	
	public static BonusResult bd_d08(){
		List<Plant> list1 = Find("BedDPlant",4);
		List<Plant> list2 = Find("WaterDPlant",8);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// Water slots 1-4 and 5-8 must each be uniform, and all four beds uniform; nothing
		// requires the two water halves to differ.
		if(
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(2).PlantType == list2.ByID(3).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType 
		   && list2.ByID(5).PlantType == list2.ByID(6).PlantType && list2.ByID(6).PlantType == list2.ByID(7).PlantType && list2.ByID(7).PlantType == list2.ByID(8).PlantType 
		   && list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(2).PlantType == list1.ByID(3).PlantType && list1.ByID(3).PlantType == list1.ByID(4).PlantType  
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	
	public static BonusResult bd_d09(){
		List<Plant> list1 = Find("PotDPlant",2);
		List<Plant> list2 = Find("BedDPlant",2);
		List<Plant> list3 = Find("WaterDPlant",2);
		List<Plant> list4 = Find("SpecialDPlant",2);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) || !AreAllPlanted(list4) ){
			return BonusResult.Neutral;
		}
		
		// In each of the four rows the two plants must differ.
		if( 
		   list1.ByID(1).PlantType != list1.ByID(2).PlantType && 
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType && 
		   list3.ByID(1).PlantType != list3.ByID(2).PlantType &&
		   list4.ByID(1).PlantType != list4.ByID(2).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_d10(){		
		List<Plant> list = Find("SpecialDPlant",9);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// The nine plants form three triples. These first three tests reject any triple whose
		// types are all different.
		if(
		   list.ByID(1).PlantType != list.ByID(2).PlantType &&
		   list.ByID(2).PlantType != list.ByID(3).PlantType &&
		   list.ByID(3).PlantType != list.ByID(1).PlantType
		){
			return BonusResult.Fail;
		}
		if(
		   list.ByID(4).PlantType != list.ByID(5).PlantType &&
		   list.ByID(5).PlantType != list.ByID(6).PlantType &&
		   list.ByID(6).PlantType != list.ByID(4).PlantType
		){
			return BonusResult.Fail;
		}
		if(
		   list.ByID(7).PlantType != list.ByID(8).PlantType &&
		   list.ByID(8).PlantType != list.ByID(9).PlantType &&
		   list.ByID(9).PlantType != list.ByID(7).PlantType
		){
			return BonusResult.Fail;
		}
		// These three tests reject uniform triples, so Complete needs exactly two alike in every
		// triple, e.g. A,A,B.
		if(
		   list.ByID(1).PlantType == list.ByID(2).PlantType &&
		   list.ByID(2).PlantType == list.ByID(3).PlantType &&
		   list.ByID(3).PlantType == list.ByID(1).PlantType
		){
			return BonusResult.Fail;
		}
		if(
		   list.ByID(4).PlantType == list.ByID(5).PlantType &&
		   list.ByID(5).PlantType == list.ByID(6).PlantType &&
		   list.ByID(6).PlantType == list.ByID(4).PlantType
		){
			return BonusResult.Fail;
		}
		if(
		   list.ByID(7).PlantType == list.ByID(8).PlantType &&
		   list.ByID(8).PlantType == list.ByID(9).PlantType &&
		   list.ByID(9).PlantType == list.ByID(7).PlantType 
		){
			return BonusResult.Fail;
		}
		return BonusResult.Complete;
	}
	
	
	public static BonusResult bd_e01(){
		List<Plant> list = Find("PotEPlant",10);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		// Slots 1, 4, 5 and 6 must share one type and slots 2, 3 and 7 to 10 another, with the two
		// types different.
		if(
		   list.ByID(1).PlantType == list.ByID(4).PlantType && list.ByID(4).PlantType == list.ByID(5).PlantType && list.ByID(5).PlantType == list.ByID(6).PlantType &&
		   list.ByID(2).PlantType == list.ByID(3).PlantType && list.ByID(3).PlantType == list.ByID(7).PlantType && list.ByID(7).PlantType == list.ByID(8).PlantType &&
		   list.ByID(8).PlantType == list.ByID(9).PlantType && list.ByID(9).PlantType == list.ByID(10).PlantType &&
		   list.ByID(2).PlantType != list.ByID(1).PlantType
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}	
	
	public static BonusResult bd_e02(){
		List<Plant> list1 = Find("BedEPlant",6);
		List<Plant> list2 = Find("WaterEPlant",5);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// Exact types: all five waters must be WaterEPlant1 and all six beds BedEPlant2.
		if(
		  list2.ByID(1).PlantType == "WaterEPlant1" && list2.ByID(2).PlantType == "WaterEPlant1" && list2.ByID(3).PlantType == "WaterEPlant1" && list2.ByID(4).PlantType == "WaterEPlant1" && list2.ByID(5).PlantType == "WaterEPlant1" && 
		 list1.ByID(1).PlantType == "BedEPlant2" && list1.ByID(2).PlantType == "BedEPlant2" && list1.ByID(3).PlantType == "BedEPlant2" && list1.ByID(4).PlantType == "BedEPlant2" && list1.ByID(5).PlantType == "BedEPlant2" && list1.ByID(6).PlantType == "BedEPlant2"
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_e03(){
		List<Plant> list = Find("RockEPlant",8);
		if( !AreAllPlanted(list) ){
			return BonusResult.Neutral;
		}
		
		int f = 0;
		int g = 0;
		// Steps i by two, so it compares pairs 1-2, 3-4, 5-6 and 7-8; f counts matching pairs and
		// g the rest. Complete needs exactly two of each, e.g. A,A,B,C,D,D,E,F.
		for(int i = 1; i <= 8; i+=2){
			if( list.ByID(i).PlantType == list.ByID(i+1).PlantType ){ f++; } else { g++; }
		}
		if( f == 2 && g == 2 ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_e04(){
		List<Plant> list1 = Find("PotEPlant",3);
		List<Plant> list2 = Find("WaterEPlant",3);
		List<Plant> list3 = Find("WoodEPlant",3);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) ){
			return BonusResult.Neutral;
		}
		
		// Each row of three must be uniform; the rows may differ from one another.
		if(
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list1.ByID(2).PlantType == list1.ByID(3).PlantType && 
		   list2.ByID(1).PlantType == list2.ByID(2).PlantType && list2.ByID(2).PlantType == list2.ByID(3).PlantType && 
		   list3.ByID(1).PlantType == list3.ByID(2).PlantType && list3.ByID(2).PlantType == list3.ByID(3).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}	
	
	public static BonusResult bd_e06(){
		List<Plant> list1 = Find("BedEPlant",6);
		List<Plant> list2 = Find("SpecialEPlant",3);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		// Bed slots 1 and 2 must each differ from all of slots 3-6, but 1 may match 2 and slots
		// 3-6 may match each other; special slot 1 must differ from slots 2 and 3.
		if(
		   list1.ByID(1).PlantType != list1.ByID(3).PlantType && list1.ByID(1).PlantType != list1.ByID(4).PlantType && list1.ByID(1).PlantType != list1.ByID(5).PlantType && list1.ByID(1).PlantType != list1.ByID(6).PlantType && 
		   list1.ByID(2).PlantType != list1.ByID(3).PlantType && list1.ByID(2).PlantType != list1.ByID(4).PlantType && list1.ByID(2).PlantType != list1.ByID(5).PlantType && list1.ByID(2).PlantType != list1.ByID(6).PlantType && 
		   list2.ByID(1).PlantType != list2.ByID(2).PlantType && list2.ByID(1).PlantType != list2.ByID(3).PlantType 
		){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
	
	public static BonusResult bd_e07(){
		List<Plant> list1 = Find("PotEPlant",2);
		List<Plant> list2 = Find("RockEPlant",3);
		List<Plant> list3 = Find("WaterEPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) ){
			return BonusResult.Neutral;
		}
		
		// Matching pots fail before any counting is done.
		if(
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType
		){
			return BonusResult.Fail;
		}
		

		// r1 to r3 count the three rocks by type and r4 to r6 the four waters; any type not named
		// in the tests falls into r3 or r6.
		int r1 = 0;
		int r2 = 0;
		int r3 = 0;
		int r4 = 0;
		int r5 = 0;
		int r6 = 0;
		for(int i = 1; i <= 3; i++){
			if( list2.ByID(i).PlantType == "RockEPlant1" ){ r1++; } 
			else if( list2.ByID(i).PlantType == "RockEPlant2" ){ r2++; } 
			else { r3++; }
		}
		for(int i = 1; i <= 4; i++){
			if( list3.ByID(i).PlantType == "WaterEPlant1" ){ r4++; } 
			else if( list3.ByID(i).PlantType == "WaterEPlant2" ){ r5++; } 
			else { r6++; }
		}
		// Any count of two fails. For the three rocks this leaves all alike or all different; for
		// the four waters a count of four also fails, which leaves only a 3-1 split, e.g. A,A,A,B.
		if( r1 == 2 || r2 == 2 || r3 == 2 || 
		    r4 == 2 || r5 == 2 || r6 == 2 ||
		   r4 == 4 || r5 == 4 || r6 == 4
		){
			return BonusResult.Fail;
		}
		
		return BonusResult.Complete;
	}
		
	public static BonusResult bd_e08(){
		List<Plant> list1 = Find("WoodEPlant",4);
		List<Plant> list2 = Find("RockEPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		// && binds before ||, so each line is one pair of positions tested in both rows at once.
		// Fail if any pair matches in both rows; wood A,A,B,C with rock X,Y,Y,Z completes, since
		// 1-2 matches only in wood and 2-3 only in rock.
		if(
		   list1.ByID(1).PlantType == list1.ByID(2).PlantType && list2.ByID(1).PlantType == list2.ByID(2).PlantType ||
		   list1.ByID(1).PlantType == list1.ByID(3).PlantType && list2.ByID(1).PlantType == list2.ByID(3).PlantType || 
		   list1.ByID(1).PlantType == list1.ByID(4).PlantType && list2.ByID(1).PlantType == list2.ByID(4).PlantType ||
		   list1.ByID(2).PlantType == list1.ByID(3).PlantType && list2.ByID(2).PlantType == list2.ByID(3).PlantType ||
		   list1.ByID(2).PlantType == list1.ByID(4).PlantType && list2.ByID(2).PlantType == list2.ByID(4).PlantType ||
		   list1.ByID(3).PlantType == list1.ByID(4).PlantType && list2.ByID(3).PlantType == list2.ByID(4).PlantType 
		) {
			return BonusResult.Fail;
		} else {
			return BonusResult.Complete;
		}
	}
	
	public static BonusResult bd_e09(){
		List<Plant> list1 = Find("PotEPlant",6);
		List<Plant> list2 = Find("BedEPlant",6);
		List<Plant> list3 = Find("WaterEPlant",6);
		List<Plant> list4 = Find("SpecialEPlant",6);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) || !AreAllPlanted(list3) || !AreAllPlanted(list4) ){
			return BonusResult.Neutral;
		}
		
		// Every pass of the loop reads slot i of each row, so every slot decides the result.
		for(int i = 1; i <= 6; i++){
			// Each row has one required type for every slot: PotEPlant2, BedEPlant2, WaterEPlant1
			// and SpecialEPlant1 respectively.
			if( list1.ByID(i).PlantType != "PotEPlant2" ||
			   list2.ByID(i).PlantType != "BedEPlant2" ||
			   list3.ByID(i).PlantType != "WaterEPlant1" ||
			   list4.ByID(i).PlantType != "SpecialEPlant1"
			){
				// One wrong slot ends the check at once.
				return BonusResult.Fail;
			}
		}
		return BonusResult.Complete;
		
	}
	
	public static BonusResult bd_e10(){
		List<Plant> list1 = Find("WaterEPlant",4);
		List<Plant> list2 = Find("SpecialEPlant",4);
		if( !AreAllPlanted(list1) || !AreAllPlanted(list2) ){
			return BonusResult.Neutral;
		}
		
		
		// Complete when slots 3 and 4 of both rows hold the named type and slots 1 and 2 do not, or
		// the other way round; any other arrangement fails.
		if( !(
		   list1.ByID(1).PlantType == "WaterEPlant3" || list1.ByID(2).PlantType == "WaterEPlant3" || list1.ByID(3).PlantType != "WaterEPlant3" || list1.ByID(4).PlantType != "WaterEPlant3" 
		   ||
		   list2.ByID(1).PlantType == "SpecialEPlant2" || list2.ByID(2).PlantType == "SpecialEPlant2" || list2.ByID(3).PlantType != "SpecialEPlant2" || list2.ByID(4).PlantType != "SpecialEPlant2" 
		) ){
			// The negated chain of ORs holds only when every listed test is false, so a single
			// slot out of place in either row skips this return and leads on to the mirrored test.
			return BonusResult.Complete;
		}
		
		if( !(
		   list1.ByID(1).PlantType != "WaterEPlant3" || list1.ByID(2).PlantType != "WaterEPlant3" || list1.ByID(3).PlantType == "WaterEPlant3" || list1.ByID(4).PlantType == "WaterEPlant3" 
		   ||
		   list2.ByID(1).PlantType != "SpecialEPlant2" || list2.ByID(2).PlantType != "SpecialEPlant2" || list2.ByID(3).PlantType == "SpecialEPlant2" || list2.ByID(4).PlantType == "SpecialEPlant2" 
		) ){
			return BonusResult.Complete;
		} else {
			return BonusResult.Fail;
		}
	}
}
