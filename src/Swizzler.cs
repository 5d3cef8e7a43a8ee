/*
 * Converts pixel data between linear row order and a bit-interleaved swizzled order. MaskSet
 * builds the interleaving masks and SwizzleAxis spreads a coordinate's bits across its mask.
 */
namespace Menu_Menu_Menu {
    // XBox might not be able to handle non- power of 2 swizzling

  public class Swizzler {

    private class MaskSet {
      public int x = 0, y = 0, z = 0;

      public MaskSet(int w, int h, int d) {
        // Axis bits are handed out alternately while the axis still has bits left. For 4x4, the
        // masks are x=0b0101 and y=0b1010.
        for (int i = 1, m = 1; i < w || i < h || i < d; i <<= 1) {
          if (i < w) { this.x |= m; m <<= 1; }
          if (i < h) { this.y |= m; m <<= 1; }
          if (i < d) { this.z |= m; m <<= 1; }
        }
      }
    }

    public byte[] Swizzle(byte[] raw, int pixOffset, int width, int height, int depth, int bitCount, bool deswizzle) {
      // The bit count is converted to bytes per pixel.
      bitCount /= 8;
      int destOffset = 0, srcOffset = 0;

      byte[] res = new byte[raw.Length];
      MaskSet masks = new MaskSet(width, height, depth);

      pixOffset = 0;
      for (int y = 0; y < height; ++y) {
        for (int x = 0; x < width; ++x) {
          if (deswizzle) {
            destOffset = (y*width+x) * bitCount;
            srcOffset = Swizzle(x, y, -1, masks) * bitCount;
          } else {
            srcOffset = (y*width+x) * bitCount;
            destOffset = Swizzle(x, y, -1, masks) * bitCount;
          }

          for (int px = pixOffset; px < bitCount+pixOffset; ++px)
            res[destOffset + px] = raw[srcOffset + px];
        }
      }

      return res;
    }

    public byte[] Swizzle(byte[] raw, int width, int height, int depth, int bitCount, bool deswizzle) {
      return Swizzle(raw, 0, width, height, depth, bitCount, deswizzle);
    }

    private int Swizzle(int x, int y, int z, MaskSet masks) {
      return SwizzleAxis(x, masks.x) | SwizzleAxis(y, masks.y) | (z == -1 ? 0 : SwizzleAxis(z, masks.z));
    }

    /// <summary>
    /// Places the low bits of val into the set bits of mask. For example, x=3 with mask 0b0101
    /// gives 0b0101, which is 5.
    /// </summary>
    private int SwizzleAxis(int val, int mask) {
      int bit = 1, result = 0;
      while (bit <= mask) {
        if ((mask & bit) != 0) 
          result |= val & bit;
        else
          val <<= 1;
        bit <<= 1;
      }
      return result;
    }



  }
}
