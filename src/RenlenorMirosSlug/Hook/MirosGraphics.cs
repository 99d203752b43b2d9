/*
 * Draws extra sprites on a slugcat: an eye dot, a two-part beak that opens and snaps shut on a
 * repeating timer, four feathers along the body and four along the spine. InitiateSprites appends
 * these sprites after the ones already in the leaser and records where they start, so the index
 * helpers give the right slots only after it has run. DrawSprite advances the snap timer every
 * frame, then places each added sprite relative to the body chunks, the spine and some of the base
 * sprites. IsHitAvailable opens one window per snap cycle, after the beak has closed, which other
 * code can claim once.
 */
using RWCustom;
using SlugBase.DataTypes;
using System;
using UnityEngine;

namespace renlenor.MirosSlug.Hook
{
    public class MirosGraphics
    {
        /// <summary>
        /// Colour read per owner through SlugBase under this custom colour name; it tints the eye
        /// sprite.
        /// </summary>
        static PlayerColor EyeColor = new PlayerColor("Eyes");

        Color color;
        /// <summary>
        /// Held weakly, so InitiateSprites and DrawSprite return early once the graphics module is
        /// gone.
        /// </summary>
        WeakReference<PlayerGraphics> ownerRef;
        int feathersLength = 4;
        int tailFeathersLength = 4;
        int beakLength = 2;
        /// <summary>
        /// Index of the first added sprite, set in InitiateSprites; until then it is 0 and the
        /// helpers below point into the base sprites.
        /// </summary>
        int startLength= 0;
        int eyeLength = 1;

        /// <summary>
        /// Snap timer in units of deltaTime times 16; a cycle lasts RLength units and the beak
        /// motion uses the first 4 of them.
        /// </summary>
        float timer = 0;
        float RLength = 0;
        float RRotation = 30;

        /// <summary>
        /// Set when the current cycle's hit window has been used, and cleared when the timer wraps.
        /// </summary>
        bool hasPlaySound = false;

        public MirosGraphics(PlayerGraphics owner) 
        { 
            ownerRef = new WeakReference<PlayerGraphics>(owner);
            color = EyeColor.GetColor(owner).Value;
        }

        /// <summary>
        /// Slot layout after N base sprites: eye at N, beaks at N+1 and N+2, feathers N+3 to N+6,
        /// tail feathers N+7 to N+10.
        /// </summary>
        int Beak(int i)
        {
            return startLength + eyeLength + i;
        }

        int Eye
        {
            get
            {
                return startLength;
            }
        }

        int Feather(int i)
        {
            return startLength + eyeLength + beakLength + i;
        }

        int TailFeather(int i)
        {
            return startLength + eyeLength + beakLength + feathersLength + i;
        }

        public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {


            if (!ownerRef.TryGetTarget(out PlayerGraphics player))
                return;

            startLength = sLeaser.sprites.Length;
            // Grows the array by the 11 added sprites, and the base sprites keep their indices.
            Array.Resize(ref sLeaser.sprites, sLeaser.sprites.Length + eyeLength + beakLength + feathersLength + tailFeathersLength);


            sLeaser.sprites[Eye] = new FSprite("Circle20", true);
            sLeaser.sprites[Eye].scale = 0.15f;
            sLeaser.sprites[Eye].color = color;

            for (int i = 0; i < beakLength;i++) 
            {
                sLeaser.sprites[Beak(i)] = new FSprite("MirosSlug_Beak", true);
                sLeaser.sprites[Beak(i)].anchorX = 0f;
                sLeaser.sprites[Beak(i)].scale = 0.5f;
                // The second beak half is mirrored vertically so the two halves open in opposite
                // directions.
                sLeaser.sprites[Beak(i)].scaleY *= i == 0 ? 1 : -1;
            }

            for (int i = 0; i < feathersLength; i++)
            {
                sLeaser.sprites[Feather(i)] = new FSprite("LizardScaleA3", true);
                sLeaser.sprites[Feather(i)].anchorY = 0f;
                sLeaser.sprites[Feather(i)].scale = 1f;
                sLeaser.sprites[Feather(i)].scaleY = UnityEngine.Random.Range(0.7f, 1.2f);
            }

            for (int i = 0; i < tailFeathersLength; i++)
            {
                sLeaser.sprites[TailFeather(i)] = new FSprite("LizardScaleA3", true);
                sLeaser.sprites[TailFeather(i)].anchorY = 0f;
                sLeaser.sprites[TailFeather(i)].scale = 1f;
                // This random length is replaced every frame by the tapered length set in
                // DrawSprite.
                sLeaser.sprites[TailFeather(i)].scaleY = UnityEngine.Random.Range(0.7f, 1.2f);
            }

            // Moves the new sprites into the midground layer right away.
            AddToContainer(sLeaser, rCam, null);
        }

        public void DrawSprite(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            timer += Time.deltaTime * 16;
            // RLength starts at 0, so the first call starts a cycle. Unity's integer Random.Range
            // excludes its maximum, so a cycle is 6 or 7 units long and the opening angle is 25 to
            // 34 degrees.
            if( timer >= RLength)
            {
                timer = 0;
                RLength = UnityEngine.Random.Range(6,8);
                RRotation = UnityEngine.Random.Range(25, 35);

                hasPlaySound = false;
            }

            if (!ownerRef.TryGetTarget(out PlayerGraphics player))
                return;

            // Hides these three base sprites every frame by setting their scale to zero.
            sLeaser.sprites[9].scale = 0;
            sLeaser.sprites[5].scale = 0;
            sLeaser.sprites[6].scale = 0;

            // Opening amount: it rises with the timer up to 2, then drops to 1 and falls as (4 -
            // timer)/2 to 0 at timer 4. For example, timer 3 gives j = 0.5. Mathf.Lerp clamps its
            // factor, so any j above 1 acts as 1.
            var j = timer >= 2f ? (4 - timer) / 2f : timer;

            for (int i = 0; i < beakLength; i++)
            {
                // A dead player's beak is only reset to closed in its facing direction, and its
                // position is left as it was.
                if(player.player.dead)
                {
                    sLeaser.sprites[Beak(i)].rotation = 0;
                    sLeaser.sprites[Beak(i)].rotation +=  player.player.flipDirection == 1 ? 0 : 180;
                }
                else
                {
                    sLeaser.sprites[Beak(i)].SetPosition(sLeaser.sprites[3].GetPosition());
                    sLeaser.sprites[Beak(i)].x += 3 * player.player.flipDirection;
                    // The width follows the interpolated facing, so the beak narrows to zero while
                    // the slugcat turns around.
                    sLeaser.sprites[Beak(i)].scaleX = 0.5f * Mathf.Abs(Mathf.Lerp(player.player.lastFlipDirection, player.player.flipDirection, timeStacker));

                    if (timer <= 4f)
                    {
                        // With RRotation 30 and j = 0.5, the factor 0.5^0.2 is about 0.87, giving
                        // about 25.5 degrees. The two halves take opposite signs, and facing left
                        // adds 180.
                        sLeaser.sprites[Beak(i)].rotation = (i == 0 ? -1 : 1) *  Mathf.Lerp(-5,RRotation, Mathf.Pow(j, 0.2f));
                        sLeaser.sprites[Beak(i)].rotation += player.player.flipDirection == 1 ? 0 : 180;

                        // Tilts base sprite 3 once per frame, only on the first beak pass, along a
                        // slightly steeper curve than the beak.
                        if(i==0)
                            sLeaser.sprites[3].rotation = Mathf.Lerp(-5, 40f, Mathf.Pow(j, 0.3f)) * player.player.flipDirection * -1;
                    }
                    else
                    {
                        // From timer 4 to the end of the cycle the beak stays closed, and this is
                        // the span in which IsHitAvailable can be true.
                        sLeaser.sprites[Beak(i)].rotation = 0;
                        sLeaser.sprites[Beak(i)].rotation += player.player.flipDirection == 1 ? 0 : 180;
                        if(i==0) 
                            sLeaser.sprites[3].rotation = 0;
                    }
                }

            }

            // Only the position of base sprite 9 is used, even though its scale was zeroed above.
            sLeaser.sprites[Eye].SetPosition(sLeaser.sprites[9].GetPosition());
            sLeaser.sprites[Eye].y += 3f;
            sLeaser.sprites[Eye].x -= 1 * player.player.flipDirection;

            // Interpolates from lastLastPos rather than lastPos toward the current position.
            Vector2 upperPos = Vector2.Lerp(player.player.bodyChunks[0].lastLastPos, player.player.bodyChunks[0].pos, timeStacker);
            Vector2 lowerPos = Vector2.Lerp(player.player.bodyChunks[1].lastLastPos, player.player.bodyChunks[1].pos, timeStacker);
            Vector2 bodyDir = Custom.DirVec(upperPos, lowerPos);
            Vector2 bodyPerp = Vector2.Perpendicular(bodyDir);
            for (int i = 0; i < feathersLength; i++)
            {
                // Feathers are spaced evenly from the upper chunk to the lower one: with 4
                // feathers, feather 1 sits a third of the way down. Subtracting camPos gives
                // screen coordinates.
                sLeaser.sprites[Feather(i)].SetPosition(upperPos + bodyDir * Mathf.InverseLerp(0f, feathersLength - 1, i) * Custom.Dist(upperPos, lowerPos) - camPos);
                sLeaser.sprites[Feather(i)].rotation = Custom.VecToDeg(bodyPerp) * player.player.flipDirection * -1;
            }

            for (int i = 0; i < tailFeathersLength; i++)
            {
                // Samples the spine at 0, 1/3, 2/3 and 1 of its length.
                PlayerGraphics.PlayerSpineData playerSpineData = player.SpinePosition(Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0f, tailFeathersLength - 1, i)), timeStacker);
                sLeaser.sprites[TailFeather(i)].x = playerSpineData.outerPos.x - camPos.x;
                sLeaser.sprites[TailFeather(i)].y = playerSpineData.outerPos.y - camPos.y;
                // Tapers from 0.8 at i = 0 down to 0.3 at the last tail feather.
                sLeaser.sprites[TailFeather(i)].scaleY = Custom.LerpMap(i, tailFeathersLength - 1, 0f, 0.3f, 0.8f);
                float perpAngle = Custom.VecToDeg(playerSpineData.perp);
                // Negative angles get 180 added, which folds the rotation into the range 0 to 180.
                sLeaser.sprites[TailFeather(i)].rotation = ((perpAngle < 0f) ? (perpAngle + 180f) : perpAngle);
            }
        }

        /// <summary>
        /// Ignores newContainer and puts every added sprite, from startLength on, into Midground,
        /// removing each from its current container first.
        /// </summary>
        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer? newContainer)
        {
            FContainer transformContainer = rCam.ReturnFContainer("Midground");
            for (int i = startLength; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i].RemoveFromContainer();
                transformContainer.AddChild(sLeaser.sprites[i]);
            }
        }

        public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            // Only the eye colour is reapplied, and the palette itself is not read.
            sLeaser.sprites[Eye].color = color;
        }

        /// <summary>
        /// True only once the beak has closed (timer 4 or more) and nothing has claimed the window
        /// yet. Setting false marks the window as used, and setting true reopens it.
        /// </summary>
        public bool IsHitAvailable
        {
            get => !hasPlaySound && timer >= 4f;
            set => hasPlaySound = !value;
        }
    }
}
