/*
 * Checks that a three-slot CircularBuffer keeps first-in-first-out order after its write position
 * wraps, refuses a put when full, and after reset accepts three items again.
 */
using ElriVel;

public class CircularBufferTests
{
    [Fact]
    public void KeepsOrderAcrossWrapRefusesWhenFullAndResets()
    {
        CircularBuffer<byte> buffer = new CircularBuffer<byte>(3);
        Assert.True(buffer.put(1));
        Assert.True(buffer.put(2));
        Assert.Equal(1, buffer.get());
        Assert.True(buffer.put(3));
        Assert.True(buffer.put(4));     //書込み位置が末尾を越えて先頭へ戻る
        Assert.False(buffer.put(5));
        Assert.Equal(3, buffer.Count);
        Assert.Equal(new byte[] { 2, 3, 4 }, new[] { buffer.get(), buffer.get(), buffer.get() });

        // Item 6 is put only so reset has something to discard; the later get returning 7 shows it
        // was dropped.
        buffer.put(6);
        buffer.reset();
        Assert.Equal(0, buffer.Count);
        Assert.True(buffer.put(7) && buffer.put(8) && buffer.put(9));
        Assert.False(buffer.put(10));
        Assert.Equal(7, buffer.get());
    }
}
