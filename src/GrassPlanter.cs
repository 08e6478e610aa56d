/*
 * Creates Xsize × Zsize sprite objects in a grid under this object at Start. Each gets a random
 * sprite from Elements and a random horizontal flip, turned -60° about Y.
 */
using UnityEngine;

public class GrassPlanter : MonoBehaviour
{
	public Sprite[] Elements;
	public float step;
	public int Xsize, Zsize;

	private void Start()
	{
		int size = Xsize * Zsize;
		for (int i = 0; i < size; i++) {
			GameObject grass = new GameObject();
			grass.transform.parent = gameObject.transform;
			// Index i maps to column i % Xsize and row i / Xsize. For example, with Xsize 4, i=6
			// goes to (2·step, 0, 1·step). An Xsize of 0 makes size 0, so the division never runs.
			grass.transform.position = new Vector3(step * (i % Xsize), 0f, step * (i/Xsize));
			grass.transform.eulerAngles = new Vector3(0f, -60f, 0f);
			SpriteRenderer sprite = grass.AddComponent<SpriteRenderer>();
			sprite.sprite = Elements[Random.Range(0, Elements.Length)];
			sprite.flipX = Random.Range(0, 2) == 1;
		}
	}
}
