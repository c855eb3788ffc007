/*
 * A screen that is processed against a MenuStack passed in by the caller.
 */
using UnityEngine;

public interface IScreen
{
    void Process(MenuStack stack);
}
