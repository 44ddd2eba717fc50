// Stand-in for the SteamVR plug-in's SteamVR_Controller (global namespace): tracked devices whose pose and buttons
// the host sets; button edges are found once per frame, haptic pulses are printed and kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong ApplicationMenu = 1ul << (int)EVRButtonId.k_EButton_ApplicationMenu;
        public const ulong Touchpad = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Touchpad;
        public const ulong Trigger = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Trigger;
    }

    public class Device
    {
        private SteamVR_Utils.RigidTransform pose = new SteamVR_Utils.RigidTransform(Vector3.zero, Quaternion.identity);
        // What the host holds down now, and the state sampled in this frame and the frame before.
        private ulong held;
        private ulong current;
        private ulong previous;
        private int sampledFrame = -1;

        // Every haptic pulse length sent to this device, in µs.
        public readonly List<ushort> HapticPulses = new List<ushort>();

        public Device(uint index)
        {
            this.index = index;
        }

        public uint index { get; private set; }

        public SteamVR_Utils.RigidTransform transform { get { return pose; } }

        // Host setters.
        public void SetPose(Vector3 position, Quaternion rotation)
        {
            pose = new SteamVR_Utils.RigidTransform(position, rotation);
        }

        public void SetButton(ulong mask, bool down)
        {
            held = down ? held | mask : held & ~mask;
        }

        public void SetTrigger(bool down)
        {
            SetButton(ButtonMask.Trigger, down);
        }

        // Samples the host's state once per frame, keeping the previous frame's for the edges.
        private void Update()
        {
            if (Time.frameCount != sampledFrame)
            {
                previous = current;
                current = held;
                sampledFrame = Time.frameCount;
            }
        }

        public bool GetPress(ulong buttonMask) { Update(); return (current & buttonMask) != 0; }
        public bool GetPressDown(ulong buttonMask) { Update(); return (current & buttonMask) != 0 && (previous & buttonMask) == 0; }
        public bool GetPressUp(ulong buttonMask) { Update(); return (current & buttonMask) == 0 && (previous & buttonMask) != 0; }

        public bool GetHairTrigger() { return GetPress(ButtonMask.Trigger); }
        public bool GetHairTriggerDown() { return GetPressDown(ButtonMask.Trigger); }
        public bool GetHairTriggerUp() { return GetPressUp(ButtonMask.Trigger); }

        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_SteamVR_Touchpad)
        {
            HapticPulses.Add(durationMicroSec);
            Console.Out.WriteLine("haptic: device " + index + " " + durationMicroSec);
        }
    }

    private static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

    static SteamVR_Controller()
    {
        Engine.Resetting += () => devices.Clear();
    }

    // The same Device for the same index.
    public static Device Input(int deviceIndex)
    {
        Device device;
        if (!devices.TryGetValue(deviceIndex, out device))
        {
            device = new Device((uint)deviceIndex);
            devices[deviceIndex] = device;
        }
        return device;
    }
}
