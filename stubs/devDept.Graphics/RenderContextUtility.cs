// Stand-in for devDept.Graphics.RenderContextUtility: conversion of a WPF mouse position to the
// integer screen point that the viewport's picking calls take.
using System;

namespace devDept.Graphics
{
    public static class RenderContextUtility
    {
        public static System.Drawing.Point ConvertPoint(this System.Windows.Point p) => new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        public static System.Windows.Point ConvertPoint(System.Drawing.Point p) => new System.Windows.Point(p.X, p.Y);
    }
}
