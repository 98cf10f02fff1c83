/*
 * Empty handler methods that animation clip events can call by name.
 */
using UnityEngine;

public class AnimClipEvent : MonoBehaviour
{
  void LoopStart()
  {

  }
  void LoopEnd()
  {

  }
  void ShowWeapon()
  {

  }
  void Fire()
  {

  }
  void Up()
  {

  }
  void Down()
  {

  }
  void End()
  {

  }
}
