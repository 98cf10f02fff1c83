/*
 * Stores four bone influences per vertex, each with a byte bone index, a byte weight and a float
 * weight.
 */
using System;
using UnityEngine;

namespace solbemex
{
	[System.Serializable]
	public struct BoneWeightEx
	{
		public byte boneIndex0;
		public byte boneIndex1;
		public byte boneIndex2;
		public byte boneIndex3;
		public byte weight0;
		public byte weight1;
		public byte weight2;
		public byte weight3;
		
		public float fweight0;
		public float fweight1;
		public float fweight2;
		public float fweight3;
	}
}
