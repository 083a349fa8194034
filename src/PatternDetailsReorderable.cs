/*
 * Declares a serializable, concrete list type holding PatternDetails entries.
 */
using System;
using GarnoNo;
using UnityEngine;


[Serializable]
public class PatternDetailsReorderable : ReorderableList<PatternDetails>
{

}
