/*
 * Food pickup of the Blueberry kind; all behaviour comes from Food.
 */
using UnityEngine;

public class Blueberry : Food
{
    
}
