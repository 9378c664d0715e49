using UnityEngine;
using UnityEngine.EventSystems;

public class ClickListener : MonoBehaviour
{
   public delegate void ClickDelegate(ClickListener obj);
   public event ClickDelegate OnMouseDownEvent;
   public event ClickDelegate OnMouseUpEvent;
   public delegate void TriggerDelegate(GameObject obj, GameObject triggerObj);
   public event TriggerDelegate OnTriggerEnterEvent;
   public event TriggerDelegate OnTriggerExitEvent;

   void Start()
   {
      
   }

   void Update()
   {
      if (Input.touchCount > 0)
      {
         if (Input.GetTouch(0).phase == TouchPhase.Began)
         {
            // Touches that begin over a UI element are skipped; passing the touch's finger id
            // makes the check apply to that touch rather than to the mouse pointer.
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
               Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
               // The 2D raycast starts at the camera ray's origin and follows its direction; when
               // nothing is hit, the collider is null.
               RaycastHit2D hit = Physics2D.Raycast(ray.origin,ray.direction);
               // Only a hit on this listener's own object raises the down event, so several
               // listeners can react to one touch without clashing.
               if (hit.collider !=null)
                    if(hit.transform.gameObject.Equals(gameObject))
                        if (OnMouseDownEvent != null)
                            OnMouseDownEvent.Invoke(this);
            }
           
         }
      }
   }

   private void OnMouseDown()
   {
   }

   private void OnMouseUp()
   {
      if (OnMouseUpEvent != null) OnMouseUpEvent.Invoke(this);
   }

   private void OnTriggerEnter2D(Collider2D collision)
   {
      // Handlers receive this object first and the other collider's object second.
      if (OnTriggerEnterEvent != null) OnTriggerEnterEvent.Invoke(gameObject,collision.gameObject);
   }

   private void OnTriggerExit2D(Collider2D collision)
   {
      if (OnTriggerExitEvent != null) OnTriggerExitEvent.Invoke(gameObject,collision.gameObject);
   }
}
