/*
 * Inspector-set objects, one for each of the four cardinal facings.
 */
using UnityEngine;

public partial class AirplaneDirectionComponent
{
	// 東西南北のオブジェクト (inspector)
	public GameObject north;
	public GameObject south;
	public GameObject east;
	public GameObject west;
}
