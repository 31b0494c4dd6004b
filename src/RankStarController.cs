/*
 * Shows a five-star rating under the stars transform, filled or empty per star.
 */
using UnityEngine;
using System;

[Serializable]
public class RankStarController
{
	/*
	$スター数*スプライトセット 
	*/
	public void SetStar(Transform stars, int starCount){
		// Star1 to Star5: with starCount 3, stars 1 to 3 show StarIcon and stars 4 and 5 show
		// StarEmptyIcon.
		for(int i = 1; i <= 5; i++){
			Transform star = stars.transform.Find("Star" + i);
			Transform starIcon = star.transform.Find("StarIcon");
			Transform starEmptyIcon = star.transform.Find("StarEmptyIcon");
			//オブジェクト初期化
			starIcon.gameObject.active=false;
			// Both icons are hidden first, so exactly one is left active per star.
			starEmptyIcon.gameObject.active=false;
			//スター数テクスチャセット
			if(i <= starCount) starIcon.gameObject.active = true;
			else starEmptyIcon.gameObject.active = true;
		}
	}
	
	public void Main(){}
	
}
