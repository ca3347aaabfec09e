using System;
using UnityEngine;

    /// <summary>
    /// PCG32 generator with its own state, so sequences repeat for the same seed and sequence.
    /// </summary>
    public class RandomGenerator
    {
        private int normalPhase = 0;
        private float normalF = 0f;
        private float normalV = 0f;
        
        // pcg32_state is any nonzero 64-bit value
        // Only globals have an initial value, other seeds are randomized.
        private ulong state = 0x853c49e6748fea9bUL;
        // inc is any odd 64-bit value, and also globally defined.
        private ulong inc = 0xda3e39cb94b95bdbUL;

        public RandomGenerator()
        {
        }

        public RandomGenerator( long seed, int seq )
        {
            SetSeed( seed, seq );
        }

        public void SetSeed( long seed )
        {
            this.state = 0;
            this.inc = 0xda3e39cb94b95bdbUL;
        
            Next();
            this.state += unchecked((ulong)seed);
            Next();
        }
    
        public void SetSeed( long seed, int seq )
        {
            this.state = 0;
            // The sequence number changes the increment, giving different streams for the same
            // seed.
            this.inc = (0xda3e39cb94b95bdbUL + unchecked((ulong)(seq * 10545)) + 1UL) | 1UL;
            Next();
            this.state += unchecked((ulong)seed);
            normalPhase = 0;
            normalF = 0;
            normalV = 0;
            Next();
        }
        
        /// <summary>
        /// returns a random integer between min (included) and max (not included)
        /// @param min
        /// @param max
        /// </summary>
        /// <returns></returns>
        public int Range(int min, int max)
        {
            // min equal to max would make the range zero, so min is returned directly.
            if ( min == max )
                return min;

            // https://stackoverflow.com/questions/10984974/why-do-people-say-there-is-modulo-bias-when-using-a-random-number-generator
            uint range = (uint) (max - min);
            // Computed modulo 2^32, this is 2^32 - range. limit becomes 2^32 mod range: for a
            // range of 3, limit is 1, so the value 0 is rejected. This leaves a count of values
            // that divides evenly by the range.
            uint underLimit = ~range + 1;
            uint limit = underLimit % range;
        
            uint start;
            do
            {
                start = this.Next();
            } while (start < limit);
        
            return (int) (start % range) + min;
        }

        /// <summary>
        /// returns a random float >= min <= max
        /// @param min
        /// @param max
        /// </summary>
        public float Range(float min, float max)
        {
            var returnvalue = min + RandFloat() * ( max - min );
            return returnvalue;
        }

        public int RandInt()
        {
            return unchecked((int) Next());
        }
        
        /// <summary>
        /// returns a float between 0 (included) and 1 (not included)
        /// </summary>
        /// <returns></returns>
        public float RandFloat()
        {
            uint tmp = Next();
            // factor = 1 / 4294967296
            // = 2.3283064365386962890625E-10
            var factor = 1.0 / (4.294967296E9);
            double product = tmp * factor;
            var returnVal = Convert.ToSingle( product );
            return returnVal;
        }

        public float ExpoVariate( float lambda )
        {
            float random = RandFloat();
            // Values near zero are skipped so Log does not return negative infinity. The mean of
            // the result is 1 / lambda.
            while ( random <= 0.0000001f )
                random = RandFloat();
            return ( - Mathf.Log( random ) ) / lambda;
        }

        public int D100()
        {
            // Max is exclusive, so this returns 1 to 100.
            return Range( 1, 101 ); 
        }

        public float Normal()
        {
            float x;
            if (normalPhase == 1) 
            {
                x = normalV * normalF;
            } 
            else 
            {
                // Polar method: draw points in the square from -1 to 1 until one lies inside the
                // unit circle, then turn it into normal values.
                float u, v, s, q, w;
                do 
                {
                    u = RandFloat(); //first uniform
                    v = RandFloat(); //second uniform
                    q = 2f*u-1f;
                    w = 2f*v-1f;
                    s = q*q + w*w;
                } while (s >= 1f);
                normalF = Mathf.Sqrt(-2f * Mathf.Log(s)/s);
                // Keeps the second coordinate, so a later call can return normalV * normalF
                // without new draws.
                normalV = w;
                x = q*normalF;
            }
            normalPhase ^= normalPhase;
            return x;
        }

        public float NormalDistribution( float mean, float stdDev )
        {
            float value = Normal();
            float result = ( float )( mean + ( value * stdDev ) );
            return result;
        }
        
        private uint Next()
        {
            ulong oldstate = this.state;
            // Advance internal state
            this.state = oldstate * 6364136223846793005UL + this.inc;
            // Calculate output function (XSH RR), uses old state for max ILP
            var xorshifted = (uint) (((oldstate >> 18) ^ oldstate) >> 27);
            // The top 5 bits give a rotation from 0 to 31. Masking with 31 makes a rotation of 0
            // shift left by 0.
            int rot = (int) (oldstate >> 59);
            var returnValue = (xorshifted >> rot) | (xorshifted << ((-rot) & 31));
            return returnValue;
        }
    }
