/*
 * Plays a death animation on request and then destroys the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedDead : MonoBehaviour
{
    Animator animator;
    void Start()
    {
        animator = GetComponent<Animator>();
    }
    public void StartDead() {
        animator.SetTrigger("dead");
        StartCoroutine(pause());
    }
    IEnumerator pause() {
        // The object and its children are removed 3 seconds after StartDead, whether or not the
        // "dead" animation has finished by then.
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    } 
}
