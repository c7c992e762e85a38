/*
 * Holds a color as hue in degrees, saturation, value and alpha, converting from a Unity Color in
 * the constructor and back with ToColor; Lerp blends two colors component by component.
 */
using UnityEngine;

class ColorHSV
{
    float h, s, v, a;
    public ColorHSV(float h, float s, float v) 
    {  
        this.h = h;
        this.s = s;
        this.v = v;
        this.a = 1.0f;
    }

    
    public ColorHSV(float h, float s, float v, float a) 
    {  
        this.h = h;
        this.s = s;
        this.v = v;
        this.a = a;
    }


    public ColorHSV(Color color) 
    {
        a = color.a;
        float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);

        float delta = max - min;

        v = max;

        // For black, saturation is 0 and hue is set to -1 as undefined; ToColor returns gray
        // whenever s is 0, so that hue is never read.
        if ( Mathf.Approximately(max, 0.0f) == false)
            s = delta / max;
        else 
        {
            // all colors are zero
            s = 0;
            h = -1;
            return;
        }

        if ( Mathf.Approximately(min, max) == true)
        {
            v = max;
            s = 0.0f;
            h = -1.0f;
            return;
        }

        // The brightest channel picks the hue sector base of 0, 2 or 4 sixths; for example, pure
        // blue (0,0,1) gives 4 + 0 = 4, which becomes 240 degrees.
        if (color.r == max)
            h = (color.g - color.b) / delta;
        else if (color.g == max)
            h = 2.0f + (color.b - color.r) / delta;
        else
            h = 4.0f + (color.r - color.g) / delta;
        
        // A negative result comes only from the red-max branch. For example, (1, 0, 0.5) gives
        // -0.5 × 60 = -30, which becomes 330.
        h *=  60.0f;

        // keep in [0,360]
        if (h < 0.0f)
            h += 360.0f;
    }
    

    public Color ToColor()
    {
        if (s == 0)
            return new Color(v, v, v, a);
 
        float hh = h / 60.0f;

        int i = (int)Mathf.Floor(hh);

        float ff = hh - i;

        // Worked example: h = 330, s = 1, v = 1 gives i = 5 and ff = 0.5, so p = 0 and q = 0.5.
        // The default case then yields (1, 0, 0.5), which round-trips the color above.
        float p = v * (1.0f - s);
        float q = v * (1.0f - (s * ff));
        float t = v * (1.0f - (s * (1.0f - ff)));

        
        Color c = new Color(0.0f, 0.0f, 0.0f, a);
        switch(i) 
        {
        case 0:
            c.r = v;
            c.g = t;
            c.b = p;
            break;

        case 1:
            c.r = q;
            c.g = v;
            c.b = p;
            break;

        case 2:
            c.r = p;
            c.g = v;
            c.b = t;
            break;

        case 3:  
            c.r = p;
            c.g = q;
            c.b = v;
            break;

        case 4:  
            c.r = t;
            c.g = p;
            c.b = v;
            break;

        default:  
            c.r = v;
            c.g = p;
            c.b = q;
            break;
        }
        
        return c;
    }
    

    public override string ToString()
    {
        return string.Format("h: {0:0.00}, s: {1:0.00}, v: {2:0.00}, a: {3:0.00}", h, s, v, a);
    }
    
    // Interpolates between minVal (when t == 0.0f), and maxVal (when t == 1.0f)
    // The computation is performed for each component H, S, V, and A, resulting
    // in a new set of ColorHSV values.
    public static ColorHSV Lerp(ColorHSV a, ColorHSV b, float t)
    {
        return new ColorHSV( Mathf.Lerp(a.h, b.h, t),
                             Mathf.Lerp(a.s, b.s, t),   
                             Mathf.Lerp(a.v, b.v, t),   
                             Mathf.Lerp(a.a, b.a, t));
    }
}
