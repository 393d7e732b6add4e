/*
 * Extends the label move animation with up to three small attribute icons. Each of the fire, water
 * and thunder sprites is shown or hidden by whether Utils.ContainsAttr finds its attribute in the
 * value, and the shown ones are laid out in a centred row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ASLabelAnimationWithAttributeIcon : ASLabelAnimation
{
	[SerializeField]
	private exSprite fireSprite = null;

	[SerializeField]
	private exSprite waterSprite = null;

	[SerializeField]
	private exSprite thunderSprite = null;

	public void SetSmallAttributeIcon(int attr)
	{
		// Holds only the shown sprites, in fire, water, thunder order, so the switch below spaces
		// them by count. For example, fire plus thunder gives fire at x -8.5 and thunder at x 8.5.
		var countList = new List<exSprite>();

		if (Utils.ContainsAttr(attr, (int)Attribute.Fire))
		{
			fireSprite.renderer.enabled = true;
			countList.Add(fireSprite);
		}
		else
		{
			fireSprite.renderer.enabled = false;
		}

		if (Utils.ContainsAttr(attr, (int)Attribute.Water))
		{
			waterSprite.renderer.enabled = true;
			countList.Add(waterSprite);
		}
		else
		{
			waterSprite.renderer.enabled = false;
		}

		if (Utils.ContainsAttr(attr, (int)Attribute.Thunder))
		{
			thunderSprite.renderer.enabled = true;
			countList.Add(thunderSprite);
		}
		else
		{
			thunderSprite.renderer.enabled = false;
		}

		// With no attribute matched, the count is 0, no case runs, and all three sprites stay
		// hidden where they were.
		switch(countList.Count)
		{
		case 1:
			countList [0].transform.localPosition = new Vector3 (0f, 48f, 0f);
			break;
		case 2:
			countList [0].transform.localPosition = new Vector3 (-8.5f, 48f, 0f);
			countList [1].transform.localPosition = new Vector3 (8.5f, 48f, 0f);
			break;
		case 3:
			countList [0].transform.localPosition = new Vector3 (-17f, 48f, 0f);
			countList [1].transform.localPosition = new Vector3 (0f, 48f, 0f);
			countList [2].transform.localPosition = new Vector3 (17f, 48f, 0f);
			break;
		}
	}
}
