/*
 * Holds a car button's price and its lock state; unlockSelection hides the lock overlay and clears
 * the flag, and nothing here locks it again.
 */
using UnityEngine;

public class unlockButton : MonoBehaviour {

    public GameObject lockedImage;
    public int price;
    private bool locked = true;

    public int getPrice()
    {
        return price;
    }

    public bool isLocked()
    {
        return locked;
    }

    //hide overlay to allow clicking
    public void unlockSelection()
    {
        lockedImage.SetActive(false);
        locked = false;
    }
}
