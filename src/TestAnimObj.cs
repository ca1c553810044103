/*
 * Moves its object back and forth through l_trans, one transform per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Ixnonia;

public class TestAnimObj : MonoBehaviour
  {
    
      public List <Transform>
      l_trans;
      

    #region monobehavior
    public
      void addListeners()
      {
        
      }

    public
      void removeListeners()
      {
        
      }

    // Use this for initialization
    void Awake()
      {
      }

    // Use this for initialization
    void Start()
      {
        addListeners();
      }

    void OnDestroy()
      {
        removeListeners();
      }

  void Update ()
    {
    		
      // The period is 2·Count−2, which needs at least two transforms. With 4, val runs 0..5 and
      // values 4 and 5 fold to 2 and 1, giving 0,1,2,3,2,1.
      var val = Time.frameCount % (l_trans.Count + l_trans.Count - 2);
      
      if(val >= l_trans.Count)
    		val = l_trans.Count - 2 + (l_trans.Count - val);
    		
      transform.position = l_trans[val].position;
      
      }
    #endregion
			
      #region debug
    [ContextMenu ("Debug")]
    void d_debug()
    {
			
    }
      #endregion
  }
