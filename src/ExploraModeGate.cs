/*
 * An Obstacle that only adds two public fields, ExploraBlockDir and ExploraIgnore.
 */
using UnityEngine;

public class ExploraModeGate : Obstacle
{
    public Field ExploraBlockDir;
    public int ExploraIgnore;
}
