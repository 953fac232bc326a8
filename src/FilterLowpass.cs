/*
 * A four-stage lowpass filter with fixed cutoff 80 and zero resonance, run one sample per Compute.
 * Each stage feeds the next and keeps its previous input.
 */
using UnityEngine;

public class FilterLowpass
{
    int _CutOff;
    int _Resonance;
    double _P, _K, _R;
    double _Y1, _Y2, _Y3, _Y4;
    double _OldX, _OldY1, _OldY2, _OldY3;

    public FilterLowpass()
    {
        _CutOff = 80;
        _Resonance = 0;

        // Cutoff 80 gives freq = 40 + 80*160/200 = 104 and fc = 0.52^4 ≈ 0.0731.
        float freq = 40f + _CutOff * (200f - 40f) / 200f;
        float fc = Mathf.Pow(freq / 200f, 4f);

        _P = fc * (1.8 - 0.8 * fc);
        _K = _P + _P - 1d;

        double t = (1d - _P) * 1.386249;
        double t2 = 12d + t * t;
        // Resonance 0 makes the leading factor zero, so _R is 0 and no feedback is subtracted.
        _R = (1d - Mathf.Pow(1f - _Resonance / 200f, 4f)) * (t2 + 6d * t) / (t2 - 6d * t);
    }

    public float Compute(float value)
    {
        double x = value - _R * _Y4;

        _Y1 = x * _P + _OldX * _P - _K * _Y1;
        _Y2 = _Y1 * _P + _OldY1 * _P - _K * _Y2;
        _Y3 = _Y2 * _P + _OldY2 * _P - _K * _Y3;
        _Y4 = _Y3 * _P + _OldY3 * _P - _K * _Y4;

        // A cubic term softens the last stage before the ±10 reset below.
        _Y4 = _Y4 - (_Y4 * _Y4 * _Y4) / 6d;

        _OldX = x;
        _OldY1 = _Y1;
        _OldY2 = _Y2;
        _OldY3 = _Y3;

        if (_Y4 < -10d || _Y4 > 10d)
            _Y4 = 0d;

        return (float)_Y4;
    }
}
