/*
 * Drives shader floats on per-character material copies. SetupMaterial must run first: it clones
 * one material per skinned mesh renderer and sets the initialized flag, and every other material
 * call is skipped until then. While IsKira is set, Update pulses _TexColorAddOn each frame, and
 * the other methods write fixed red, yellow or subtract factors.
 */
using System;
using Beltelio;
using UnityEngine;

public class KiraEffect : MonoBehaviour
{
	public bool IsKira;
	/// <summary>
	/// One material per SkinnedMeshRenderer found by SetupMaterial, index-aligned with those
	/// renderers.
	/// </summary>
	private Material[] _materials;
	public float KiraForce = 0.25f;
	public int KiraBackFrame = 12;
	public int KiraForwardFrame = 6;
	private int _currentKiraFrameCount;
	private bool _isCurrentForward = true;
	private bool _isInitialized;
	
	public void OnModelLoaded()
	{
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		if (!_isInitialized) {
			return;
		}
		if (!IsKira) {
			return;
		}
		for (int i = 0; i < _materials.Length; i++) {
			// With the defaults the value is count / 12 * 0.25. That gives 0 on the first frame
			// and 0.25 at the peak of 12. After the first ramp the count bounces between 6 and 12,
			// so the trough is 0.125.
			_materials[i].SetFloat("_TexColorAddOn", (float)_currentKiraFrameCount / KiraBackFrame * KiraForce);
		}
		if (_isCurrentForward) {
			_currentKiraFrameCount++;
			if (_currentKiraFrameCount >= KiraBackFrame) {
				_isCurrentForward = false;
			}
		} else {
			_currentKiraFrameCount--;
			if (_currentKiraFrameCount <= KiraForwardFrame) {
				_isCurrentForward = true;
			}
		}
	}
	
	public void StartKira()
	{
		_currentKiraFrameCount = 0;
		_isCurrentForward = true;
		IsKira = true;
	}
	
	public void SetRed()
	{
		if (!_isInitialized) {
			return;
		}
		for (int i = 0; i < _materials.Length; i++) {
			_materials[i].SetFloat("_redFactor", 0.4f);
		}
	}
	
	public void SetYellow()
	{
		if (!_isInitialized) {
			return;
		}
		for (int i = 0; i < _materials.Length; i++) {
			_materials[i].SetFloat("_yellowFactor", 0.4f);
		}
	}
	
	public void StopYellow()
	{
		if (!_isInitialized) {
			return;
		}
		for (int i = 0; i < _materials.Length; i++) {
			_materials[i].SetFloat("_yellowFactor", 0f);
		}
	}
	
	public void StopKira()
	{
		if (!_isInitialized) {
			return;
		}
		// Clears all three pulse and tint factors but leaves _TexColorSubtract from FadeColor in
		// place.
		for (int i = 0; i < _materials.Length; i++) {
			_materials[i].SetFloat("_TexColorAddOn", 0f);
			_materials[i].SetFloat("_redFactor", 0f);
			_materials[i].SetFloat("_yellowFactor", 0f);
		}
		IsKira = false;
	}
	
	public void FadeColor()
	{
		if (!_isInitialized) {
			return;
		}
		for (int i = 0; i < _materials.Length; i++) {
			_materials[i].SetFloat("_TexColorSubtract", 0.4f);
		}
	}
	
	public void SetupMaterial(CharaData _data)
	{
		SkinnedMeshRenderer[] components = GetComponentsInChildren<SkinnedMeshRenderer>();
		_materials = new Material[components.Length];
		try {
			// Each renderer gets its own copy of the found material, so later SetFloat calls
			// affect only this character; the third argument is true when the player is not
			// IsSelf.
			MaterialData materialData = Singleton<MaterialDataManager>.Instance.Find(_data.Mode, _data.TexId, !GetComponent<BasePlayer>().IsSelf);
			for (int i = 0; i < components.Length; i++) {
				_materials[i] = new Material(materialData.Material);
				components[i].material = _materials[i];
			}
		} catch (Exception) {
			// On any failure the renderers keep their current materials, and the flag below is
			// still set.
			Debug.LogError("set material failed");
			for (int i = 0; i < components.Length; i++) {
				_materials[i] = components[i].material;
			}
		}
		_isInitialized = true;
	}
}
