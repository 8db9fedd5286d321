/*
 * Plays the Spining clip once for each new 2D collision this object enters, using the AudioSource
 * on the same object fetched in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;


using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;



public class CFortuneWheelArrow: MonoBehaviour
{
    
	public AudioClip           Spining;
	private AudioSource        m_Audio;


	private void Start()
	{
		m_Audio = GetComponent<AudioSource>();
	}

    private void OnCollisionEnter2D(Collision2D collision)
	{
		m_Audio.PlayOneShot(Spining);
	}

}
