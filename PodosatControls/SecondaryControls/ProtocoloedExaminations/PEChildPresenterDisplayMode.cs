namespace PodosatControls.SecondaryControls.ProtocoloedExaminations
{
    /// <summary>How a question shows its answers: all of them (Default), or only the one chosen (Compact).</summary>
    public enum PEChildPresenterDisplayMode
    {
        Default,
        Compact
    }
}
