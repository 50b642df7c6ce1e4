/*
 * Keeps inactive BallWithNumber objects for reuse. Get takes the first ball from the list and
 * activates it, or logs an error and returns null when the list is empty. PoolObject deactivates a
 * ball, parents it under the pool and appends it to the list.
 */
using System.Collections.Generic;
using TalreBex;
using TeldaRen;
using UnityEngine;

namespace Assets.Scripts.UI.Bingo
{
    public class BallsPool : MonoBehaviour
    {
        [SerializeField] private List<BallWithNumber> pool;

        public BallWithNumber Get()
        {
            if (pool.Count < 1)
            {
                LLogger.Current.Error("Balls pool is empty???");
                return null;
            }

            BallWithNumber newBall = pool[0];
            pool.RemoveAt(0);

            newBall.gameObject.SetActive(true);

            return newBall;
        }

        public void PoolObject(BallWithNumber obj)
        {
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(transform);
            pool.Add(obj);
        }
    }
}
