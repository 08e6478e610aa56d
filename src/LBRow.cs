/*
 * Holds one row's rank, nickname, score and avatar widgets, and can blank the whole row out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LBRow : MonoBehaviour {

	public TextMeshProUGUI rank, nick;
	public Image avatar;
	public TextMeshProUGUI score;

	public void Awake()
	{
		// Gives this row its own copy of the avatar material, so changing it does not affect other
		// images that share the original.
		avatar.GetComponent<Image>().material = new Material( avatar.GetComponent<Image>().material );
    }

	public void Disable()
	{
		rank.text = string.Empty;
		score.text = string.Empty;
		nick.text = string.Empty;
		avatar.GetComponent<Image>().enabled = false;
	}
}
