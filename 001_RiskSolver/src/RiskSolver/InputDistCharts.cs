/*
 * Turns a distribution into parallel chart arrays of x-values, density, cumulative and
 * reverse-cumulative probability. It first picks a plotting range from inverse-CDF quantiles, with
 * fallbacks when those calls throw, narrows it for heavy tails, and snaps it to the distribution's
 * finite bounds. Continuous inputs are sampled at evenly spaced x, while discrete inputs are
 * probed at 1000 evenly spaced probabilities, keeping each distinct value. Probability outside the
 * Min and Max control parameters is lumped into spikes at the edges. Errors after setup are
 * reported through Global.Box rather than thrown.
 */
using System.ComponentModel;

namespace RiskSolver
{
    static class InputDistCharts
    {
        /// <summary>
        /// cdfi receives the x-values and pdf, cdf and rcdf the matching values; continuous arrays
        /// hold exactly samples entries, discrete ones hold 1000 with only the first dSamples
        /// filled, and contDist echoes dp.Continuous.
        /// </summary>
        public static void GetDistChartData(RSE.Distribution d, RSE.DistributionProperty dp, int samples, out double[] cdfi, out double[] pdf, out double[] cdf, out double[] rcdf, out int dSamples, out bool contDist)
        {

            if (d == null)
                throw new System.ArgumentNullException("GetDistributionData::d");
            // Distributions of type wild are rejected outright, before any output is assigned.
            if (d.DistType == RSE.Distribution_Type.None)
                throw new InvalidEnumArgumentException("GetDistributionData::d");

            dSamples = 0;
            double lowerBound = 0;
            double upperBound = 1;
            contDist = true;
            if (dp.Continuous)
            {
                cdfi = new double[samples];
                pdf = new double[samples];
                cdf = new double[samples];
                rcdf = new double[samples];
            }
            else
            {
                // Discrete output is sized for the 1000 probability probes below, the most
                // distinct values that loop can produce.
                cdfi = new double[1000];
                pdf = new double[1000];
                cdf = new double[1000];
                rcdf = new double[1000];
            }

            try
            {
                contDist = dp.Continuous;

                // With invalid arguments the arrays come back zero-filled and dSamples stays 0.
                if (!d.ArgsValid)
                {
                    return;
                }


                double interval, runningX;

                try
                {
                    // The default range spans the 0.05% to 99.95% quantiles.
                    lowerBound = d.CDFInv(.0005);
                    upperBound = d.CDFInv(.9995);
                    // For a sharply peaked density the loop tries the .99 and .995 quantiles and
                    // stops at the first whose density is below a thousandth of the peak, using
                    // that quantile and its mirror 1 - val as the range.
                    if (!double.IsNaN(d.Mode))
                    {
                        double max = d.PDF(d.Mode);
                        for (double val = .99; val <= .9995; val += .005)
                        {

                            if (max > 1000 * d.PDF(d.CDFInv(val)))
                            {
                                upperBound = d.CDFInv(val);
                                lowerBound = d.CDFInv(1 - val);
                                break;
                            }
                        }
                    }

                }
                catch (System.Exception)
                {

                    // If any call above throws, only the default quantiles are retried, then
                    // d.LowerBound and d.UpperBound are used.
                    try
                    {
                        lowerBound = d.CDFInv(.0005);
                        upperBound = d.CDFInv(.9995);
                    }
                    catch
                    {
                        lowerBound = d.LowerBound;
                        upperBound = d.UpperBound;
                    }

                }

                try
                {
                    double tempLB = d.CDFInv(.025);
                    double tempUB = d.CDFInv(.975);
                    // For heavy tails, a range over 100 times the 2.5% to 97.5% width is replaced
                    // by that central interval; for example a central width of 2 and a range of
                    // 500 exceed 200, so the range shrinks.
                    if (!double.IsNaN(tempLB) && !double.IsNaN(tempUB) && tempUB > tempLB && (upperBound - lowerBound) > (tempUB - tempLB) * 100)
                    {
                        lowerBound = tempLB;
                        upperBound = tempUB;
                    }
                }
                catch { }

                double range = System.Math.Abs(upperBound - lowerBound);

                // A finite distribution bound closer than one range width replaces the quantile so
                // the chart reaches the true edge; for example lowerBound 0.3, range 10 and
                // d.LowerBound 0 give 0.
                if (!double.IsInfinity(d.LowerBound) && System.Math.Abs(d.LowerBound - lowerBound) < range)
                    lowerBound = d.LowerBound;

                if (!double.IsInfinity(d.UpperBound) && System.Math.Abs(d.UpperBound - upperBound) < range)
                    upperBound = d.UpperBound;

                if (lowerBound > upperBound)
                {
                    double swap = lowerBound;
                    lowerBound = upperBound;
                    upperBound = swap;
                }

                // NaN quantiles still leave a usable default of -1 to 1.
                if (double.IsNaN(lowerBound))
                    lowerBound = -1;

                if (double.IsNaN(upperBound))
                    upperBound = 1;

                bool first = true;
                bool hitUpper = false;
                // Values at or below minDiff are drawn with zero density and probability, values
                // at or above maxDiff with cumulative probability 1, and the mass cut off on
                // either side is lumped onto the nearest in-range point as a spike.
                double minDiff = d.ControlParams[RSE.CP.Min] - d.ControlParams[RSE.CP.LowerBound];
                double maxDiff = d.ControlParams[RSE.CP.Max] - d.ControlParams[RSE.CP.LowerBound];

                if (dp.Continuous)
                {
                    // For example samples 5 over 0 to 1 gives interval 0.25 and x values 0, 0.25,
                    // 0.5, 0.75 and 1.
                    interval = (upperBound - lowerBound) / (samples - 1);
                    runningX = lowerBound;

                    for (int i = 0; i < samples; i++)
                    {
                        cdfi[i] = runningX;

                        // Snapping the last point to upperBound removes floating-point drift from
                        // repeated addition so the curve ends exactly at the bound.
                        if (i == samples - 1 && cdfi[i] != upperBound && !double.IsInfinity(upperBound))
                        {
                            cdfi[i] = upperBound;
                            runningX = upperBound;
                        }

                        if (runningX <= minDiff)
                        {
                            pdf[i] = 0;
                            cdf[i] = 0;
                        }
                        else if (runningX >= maxDiff)
                        {
                            if (hitUpper)
                            {
                                pdf[i] = 0;
                                cdf[i] = 1;
                            }
                            else
                            {
                                // On the first point past maxDiff the upper-tail mass 1 -
                                // CDF(maxDiff) is added to the previous point's density and its
                                // cumulative set to 1; later points stay flat at 0 and 1.
                                hitUpper = true;
                                if (i > 0)
                                {
                                    pdf[i - 1] += 1 - d.CDF(maxDiff);
                                    cdf[i - 1] = 1;
                                    pdf[i] = 0;
                                    cdf[i] = 1;
                                }
                                else
                                {
                                    pdf[0] += 1 - d.CDF(maxDiff);
                                    cdf[0] = 1;
                                }

                            }
                        }
                        else
                        {
                            if (first)
                            {
                                // The first in-range point also carries the mass below minDiff,
                                // CDF(minDiff).
                                pdf[i] = d.CDF(minDiff) + d.PDF(runningX);
                                first = false;
                            }
                            else
                            {
                                pdf[i] = d.PDF(runningX);
                            }

                            cdf[i] = d.CDF(runningX);
                        }

                        // NaN becomes 0 and infinite density is capped at plus or minus 1e30 so
                        // the chart stays finite.
                        if (double.IsNaN(pdf[i]))
                            pdf[i] = 0;

                        if (double.IsNaN(cdf[i]))
                            cdf[i] = 0;

                        if (double.IsInfinity(pdf[i]))
                            pdf[i] = System.Math.Sign(pdf[i]) * 1.0E+30;

                        rcdf[i] = 1 - cdf[i];

                        runningX += interval;
                    }

                    // When maxDiff lies left of every sample, the first three points are rebuilt
                    // as one bar centred on maxDiff, of width (upperBound - maxDiff) / 50 and
                    // height 1 - CDF(maxDiff).
                    if (maxDiff < cdfi[0])
                    {
                        double interval1 = (upperBound - maxDiff) / 50;
                        cdfi[0] = maxDiff - interval1 / 2;
                        cdfi[1] = cdfi[0] + interval1;
                        cdfi[2] = cdfi[0] + interval1;
                        pdf[0] = 1 - d.CDF(maxDiff);
                        pdf[1] = 1 - d.CDF(maxDiff);
                        pdf[2] = 0;
                    }
                    // In the mirror case minDiff lies right of every sample, so the last three
                    // points become a bar centred on minDiff of height CDF(minDiff), provided more
                    // than two samples exist.
                    if (minDiff > cdfi[samples - 1])
                    {
                        double interval2 = (minDiff - lowerBound) / 50;

                        if (samples > 2)
                        {
                            cdfi[samples - 3] = minDiff - interval2 / 2;
                            cdfi[samples - 2] = cdfi[samples - 3];
                            cdfi[samples - 1] = cdfi[samples - 3] + interval2;

                            pdf[samples - 3] = 0;
                            pdf[samples - 2] = d.CDF(minDiff);
                            pdf[samples - 1] = d.CDF(minDiff);

                        }
                    }

                }
                else
                {
                    double lastVal = double.NegativeInfinity;
                    interval = .001;
                    for (int i = 0; i < 1000; i++)
                    {
                        // Probes run through probabilities .0005, .0015 and so on up to .9995, and
                        // a discrete inverse CDF returns the same value for many of them.
                        runningX = d.CDFInv(.0005 + i * interval);

                        // Only strictly increasing values are kept, so dSamples ends as the number
                        // of distinct support points found.
                        if (runningX > lastVal)
                        {
                            if (runningX < minDiff)
                            {
                                pdf[dSamples] = 0;
                                cdf[dSamples] = 0;
                            }
                            else if (runningX > maxDiff)
                            {
                                if (hitUpper)
                                {
                                    pdf[dSamples] = 0;
                                    cdf[dSamples] = 1;
                                }
                                else
                                {
                                    hitUpper = true;
                                    if (dSamples > 0)
                                    {
                                        pdf[dSamples - 1] += 1 - d.CDF(maxDiff);
                                        cdf[dSamples - 1] = 1;
                                        pdf[dSamples] = 0;
                                        cdf[dSamples] = 1;
                                    }
                                    else
                                    {
                                        pdf[0] += 1 - d.CDF(maxDiff);
                                        cdf[0] = 1;
                                    }
                                }
                            }
                            else
                            {
                                if (first)
                                {
                                    // Past the first probe, the mass before this point is taken as
                                    // the CDF at the previous probe's value and added to its
                                    // density.
                                    if (i == 0)
                                        pdf[dSamples] = d.PDF(runningX);
                                    else
                                        pdf[dSamples] = d.CDF(d.CDFInv(.0005 + (i - 1) * interval)) + d.PDF(runningX);
                                    first = false;
                                }
                                else
                                {
                                    pdf[dSamples] = d.PDF(runningX);
                                }

                                cdf[dSamples] = d.CDF(runningX);
                            }

                            cdfi[dSamples] = runningX;

                            if (double.IsNaN(pdf[dSamples]))
                                pdf[dSamples] = 0;

                            if (double.IsNaN(cdf[dSamples]))
                                cdf[dSamples] = 0;

                            if (double.IsInfinity(pdf[dSamples]))
                                pdf[dSamples] = System.Math.Sign(pdf[dSamples]) * 1.0E+30;

                            rcdf[dSamples] = 1 - cdf[dSamples];

                            dSamples++;

                            lastVal = runningX;
                        }
                    }

                    // These are the same edge bars as in the continuous case, two points wide and
                    // indexed by dSamples.
                    if (maxDiff < cdfi[0])
                    {
                        double interval1 = (upperBound - maxDiff) / 50;
                        cdfi[0] = maxDiff - interval1 / 2;
                        cdfi[1] = cdfi[0] + interval1;
                        pdf[0] = 1 - d.CDF(maxDiff);
                        pdf[1] = 0;
                    }
                    if (dSamples > 0 && minDiff > cdfi[dSamples - 1])
                    {
                        double interval2 = (minDiff - lowerBound) / 50;

                        if (dSamples > 1)
                        {
                            cdfi[dSamples - 2] = minDiff - interval2 / 2;
                            cdfi[dSamples - 1] = cdfi[dSamples - 2] + interval2;

                            pdf[dSamples - 2] = 0;
                            pdf[dSamples - 1] = d.CDF(minDiff);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure here is shown as a message, and the method returns with whatever the
                // arrays held so far.
                Global.Box("ERROR(GetDistributionData): " + e.Message);
            }
        }
    }
}
