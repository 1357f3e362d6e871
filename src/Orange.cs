/*
 * Food pickup of the Orange kind; all behaviour comes from Food.
 */
using UnityEngine;

public class Orange : Food
{
    
}
