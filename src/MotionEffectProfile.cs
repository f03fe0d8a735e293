/*
 * Settings for motion trails: snapshot texture size, billboard size, alpha and lightness ranges,
 * snapshot interval, colour and trail length. MotionEffect spaces billboards TailLength /
 * BillboardsPerTail apart, which is 1/14 ≈ 0.071 by default.
 */
using UnityEngine;

public class MotionEffectProfile : ScriptableObject
{
	public int RenderTextureWidth = 100;
	public int RenderTextureHeight = 100;

	public float BillboardWidth = 1f;
	public float BillboardHeight = 2f;

	public float SnapShotDelay = 0.1f;

	public float BillboardAlphaStart = 1;
	public float BillboardAlphaEnd;

	public float BillboardDissapearDuration = 0.5f;

	public float Desaturation = 1;
	public float StartLightness = 0.3f;
	public float EndLightness = 1;

	public float TailLength = 1;

	public float BillboardsPerTail = 14;

	public Color MotionColor = Color.white;

	public GameObject MotionEffectPrefab;
}
