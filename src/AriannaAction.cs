/*
 * Abstract Arianna state with OnEnter, OnUpdate taking elapsed time, and OnExit.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class AriannaAction
{
  public abstract void OnEnter(Arianna arianna);

  public abstract void OnExit(Arianna arianna);

  public abstract bool OnUpdate(Arianna arianna, float deltaTime);
}
