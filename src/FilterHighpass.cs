/*
 * A second-order high-pass filter with fixed cutoff 160 and resonance 20. Each Compute call takes
 * one sample and keeps the last two inputs and outputs as state.
 */
using UnityEngine;

public class FilterHighpass
{
    int _CutOff;
    int _Resonance;
    double _A1;
    double _A2;
    double _B1;
    double _B2;
    double[] _Input;
    double[] _Output;

    public FilterHighpass()
    {
        _CutOff = 160;
        _Resonance = 20;

        double r = Mathf.Pow(1f - _Resonance / 200f, 2f);
        double damp = 0.04 + r * (Mathf.Sqrt(2f) - 0.04);
        // Cutoff 160 gives cut = 0.00001 + 0.4^3 ≈ 0.06401, and resonance 20 gives r = 0.9^2 =
        // 0.81.
        double cut = 0.00001 + Mathf.Pow(_CutOff / 400f, 3f);
        double c = Mathf.Tan((float)(Mathf.PI * cut));

        _A1 = 1d / (1d + damp * c + c * c);
        _A2 = -2d * _A1;
        _B1 = 2d * (c * c - 1d) * _A1;
        _B2 = (1d - damp * c + c * c) * _A1;

        _Input = new double[2];
        _Input[0] = 0d;
        _Input[1] = 0d;

        _Output = new double[2];
        _Output[0] = 0d;
        _Output[1] = 0d;
    }
    public float Compute(float value)
    {
        double result = _A1 * value + _A2 * _Input[0] + _A1 * _Input[1] - _B1 * _Output[0] - _B2 * _Output[1];

        // Outputs beyond ±10 are reset to zero before being stored, so they are not fed back
        // through _Output.
        if (result > 10d || result < -10d)
        {
            result = 0d;
        }

        _Input[1] = _Input[0];
        _Input[0] = value;

        _Output[1] = _Output[0];
        _Output[0] = result;

        return (float)result;
    }
}
