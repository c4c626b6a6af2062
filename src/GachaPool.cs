/*
 * Serializable gacha pool built from a pool info DTO. The constructor copies the scalar fields,
 * turns the category and currency strings into enums and copies the probabilities into
 * newItemChances.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GachaPool
{
	public string poolIdentifier = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public float[] newItemChances = new float[0];
	
	public enum Category
	{
		Parts,
		Sets,
		Bundle,
		None,
		/// <summary>
		/// These aliases share the value of Parts, so Part, Pool and Parts compare equal.
		/// </summary>
		Part = Parts,
		Pool = Parts
	}
	
	public enum Currency
	{
		NutsAndBolts,
		Gears
	}
	
	public Category category;
	public Currency currency;
	public int price;
	public int stepPrice;
	public int minRarity;
	public int maxRarity;
	public List<GachaItemInfoDTO> items;
	
	public GachaPool()
	{
	
	}
	
	public GachaPool(GachaPoolInfoDTO poolInfoDTO)
	{
		poolIdentifier = poolInfoDTO.PoolIdentifier;
		name = poolInfoDTO.Name;
		description = poolInfoDTO.Description;
		price = poolInfoDTO.Price;
		stepPrice = poolInfoDTO.StepPrice;
		minRarity = poolInfoDTO.MinRarity;
		maxRarity = poolInfoDTO.MaxRarity;
		// Assigned by reference, so the pool and the DTO share one list.
		items = poolInfoDTO.Items;
		
		// ToLower makes the match case-insensitive; unrecognised categories fall back to Parts,
		// and None is never assigned here.
		switch(poolInfoDTO.Category.ToLower())
		{
			case "part":
				category = Category.Parts;
				break;
				
			case "set":
				category = Category.Sets;
				break;
				
			case "bundle random":
			case "bundle set":
				category = Category.Bundle;
				break;
			
			default:
				category = Category.Parts;
				break;
		}
		
		// Unrecognised currency strings default to NutsAndBolts, the same as "soft".
		switch(poolInfoDTO.Currency.ToLower())
		{
			case "soft":
				currency = Currency.NutsAndBolts;
				break;
				
			case "premium":
				currency = Currency.Gears;
				break;
			
			default:
				currency = Currency.NutsAndBolts;
				break;
		}
		
		// A new array filled element by element, so later changes to the DTO's array do not reach
		// the pool.
		newItemChances = new float[poolInfoDTO.probabilities.Length];
		
		for(int i = 0; i < poolInfoDTO.probabilities.Length; ++i)
		{
			newItemChances[i] = poolInfoDTO.probabilities[i];
		}
	}
}
