/*
 * Pairs a skill with a float timer and a list of string IDs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ActiveSkill
{
	
	public List<string> l_IDs;
	public Skill skill;
	public float timer;


}
