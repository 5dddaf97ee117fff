/*
 * Four MUI sound choices: Default, Quiet, Custom and SoundEvent.
 */
using UnityEngine;

public enum MUISoundType { Default, Quiet, Custom, SoundEvent }
