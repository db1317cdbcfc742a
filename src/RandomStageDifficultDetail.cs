/*
 * Plain pair holding a stage number and a difficulty number.
 */
using UnityEngine;

public class RandomStageDifficultDetail{
    public int stage_num;
    public int difficlut_num;
}
