using UnityEngine;

public class Size
{
    public int Width;
    public int Height;

    public Size(int Width, int Height)
    {
        this.Width = Width;
        this.Height = Height;
    }
    private bool IsEmpty
    {
        get
        {
            return Width == 0 && Height == 0;
        }
    }
}

/// <summary>
/// setImage must be called first, because every method reads img. Each padding step then leaves img
/// pointing at the padded texture, so padWidth followed by padHeight pads both sides.
/// </summary>
public class ImageFunctions {

    Texture2D img;

    public ImageFunctions()
    {
        
    }
    public void setImage(Texture2D imgIn)
    {
        img = imgIn;
    }

    public Size getBMPSize()
    {
        return new Size(img.width, img.height);
    }

    //This method pads the width of the image to a multiple of 16.
    public void padWidth(Texture2D padded)
    {
        int l1, bpr;
        // Example: width 100 gives 100 % 16 = 4, so desiredRatio is 12 and 6 black columns go on
        // the left.
        int desiredRatio = 16 - (img.width % 16);
        for (l1 = 0; l1 < img.width; ++l1)
        {
            for (bpr = 0; bpr < img.height; ++bpr)
            {
                // The caller supplies the padded texture already sized, such as 112 wide for a
                // 100-wide image. SetPixel changes only the CPU copy until Apply is called.
                padded.SetPixel((int)(desiredRatio / 2.0f) + l1, bpr,
                                         img.GetPixel(l1, bpr));
            }
        }

        for (l1 = 0; l1 < padded.height; ++l1)
        {
            for (bpr = 0; bpr < (int)(desiredRatio / 2.0f); ++bpr)
            {
                padded.SetPixel(bpr, l1, Color.black);
            }

            for (bpr = (int)(desiredRatio / 2.0f) + img.width; bpr < padded.width; ++bpr)
            {
                padded.SetPixel(bpr, l1, Color.black);
            }
        }
        img = padded;
    }

    //This method pads the height of the image to a multiple of 16
    public void padHeight(Texture2D padded)
    {
        int l1, bpr;
        // Example: height 50 gives 50 % 16 = 2, so desiredRatio is 14 and the image starts 7 rows
        // up.
        int desiredRatio = 16 - (img.height % 16);
        for (l1 = 0; l1 < img.width; ++l1)
        {
            for (bpr = 0; bpr < img.height; ++bpr)
            {
                padded.SetPixel(l1, (int)(desiredRatio / 2.0f) + bpr, img.GetPixel(l1, bpr));
            }
        }

        for (l1 = 0; l1 < padded.width; ++l1)
        {
            for (bpr = 0; bpr < (int)(desiredRatio / 2.0f); ++bpr)
            {
                padded.SetPixel(l1, bpr, Color.black);
            }

            for (bpr = (int)(desiredRatio / 2.0f) + img.height; bpr < padded.height; ++bpr)
            {
                padded.SetPixel(l1, bpr, Color.black);
            }
        }
        img = padded;
    }
}
