/*
 * Declares an EFObjectUI subtype that adds no members of its own.
 */
using UnityEngine;
using EZProtocol;


public class TrainingBar : EFObjectUI
{
   
}
