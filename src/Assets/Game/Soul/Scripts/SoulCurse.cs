/*
 * Pins this UI widget over a world target after each frame and shows one indicator per curse
 * level, destroying itself once the target is gone.
 */
using UnityEngine;

public class SoulCurse : MonoBehaviour {

  public GameObject[] curseIndicator;
  public Vector3 offset;

  private Transform target;

  private int curseLv;

  void LateUpdate () {

    if(target){
      
      NGUIMath.OverlayPosition (transform, target.position + offset, Camera.main, UICamera.mainCamera);

      // Zeroes depth so the widget stays on the UI plane.
      transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, 0);
    }else{

      Destroy(gameObject);
    }
  }

  public void DrawCurse(Transform _target, int level){
    
    // Only the first target is kept; later calls just update the level, e.g. level 2 with four
    // indicators shows indicators 0 and 1.
    if(target == null)
      
      target = _target;

    for(int i = 0; i < curseIndicator.Length; i++){

      if(i < level){
       
        curseIndicator[i].SetActive(true);

      }else{

        curseIndicator[i].SetActive(false);
      }
    }
  }
}
