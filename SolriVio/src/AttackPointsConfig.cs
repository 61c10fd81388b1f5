/*
 * Stores a list of integer points for each animation name. Init, which Awake calls, seeds a
 * dictionary from the serialized list, and the string indexer reads that dictionary, returning
 * null for unknown names. UpdateAttackPoints replaces or adds an entry in both the dictionary and
 * the serialized list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class AttackPointsConfig : MonoBehaviour
{
	public List<AnimationAttackPoints> attackPointsList;
	private Dictionary<string, List<int>> attackPoints = new Dictionary<string, List<int>>();
	
	public List<int> this[string aniName]
	{
		get
		{
			if (this.attackPoints.ContainsKey(aniName))
			{
                return this.attackPoints[aniName];
			}
			return null;
		}
	}

	void Awake()
	{
		Init ();
	}

	/// <summary>
	/// Duplicate animation names make Dictionary.Add throw. Calling Init again rebuilds the
	/// dictionary only when the list is non-empty; a null list returns before anything changes.
	/// </summary>
	public void Init()
	{
        if (this.attackPointsList == null)
        {
            return;
        }
        if (this.attackPointsList.Count > 0)
        {
            this.attackPoints = new Dictionary<string, List<int>>();
        }
        foreach (AnimationAttackPoints point in this.attackPointsList)
        {
            this.attackPoints.Add(point.animation, point.pointValus);
        }
	}
	
	/// <summary>
	/// An empty list is stored rather than removed. The dictionary and the serialized entry each
	/// get their own copy of the values.
	/// </summary>
	public void UpdateAttackPoints(string animationName, List<int> values) {
		var points = new List<int> (values);
		if (attackPoints.ContainsKey (animationName)) {
			attackPoints [animationName] = points;
		} else {
			this.attackPoints.Add(animationName, points);
		}

		if (this.attackPointsList == null) {
			this.attackPointsList = new List<AnimationAttackPoints> ();
		}
		var info = attackPointsList.Where (i => i.animation == animationName).FirstOrDefault ();
		if (info != null) {
			info.pointValus.Clear ();
			info.pointValus.AddRange (points);
		} else {
			info = new AnimationAttackPoints ();
			info.animation = animationName;
			info.pointValus = new List<int> (points);
			this.attackPointsList.Add (info);
		}
	}

	[Serializable]
	public class AnimationAttackPoints
	{
		public string animation;
		public List<int> pointValus;
	}
}
