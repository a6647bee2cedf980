/*
 * Orders signals for sorting. Signals without a descriptor come before those with one. Among
 * signals without a descriptor, non-digital ones come before digital ones and ties fall to
 * SignalNr. Signals with a descriptor are ordered by board, slot, station and module first. Both
 * arguments are used as AnalogChannel2.
 */
using System.Collections.Generic;

class SignalComparer : IComparer<SignalBase>
{
    /// <summary>
    /// Compares the specified s1.
    /// </summary>
    /// <param name="s1">The s1.</param>
    /// <param name="s2">The s2.</param>
    /// <returns></returns>
    public virtual int Compare(SignalBase s1, SignalBase s2)
    {
         AnalogChannel2 s1a = s1 as AnalogChannel2;
            AnalogChannel2 s2a = s2 as AnalogChannel2;
            int _local_result;

            // compare most significant field first
            if( s1a.HasDescriptor() == s2a.HasDescriptor() )
            {
                SignalDescriptor s1p;
                SignalDescriptor s2p;

                if( !s1a.HasDescriptor() )
                {
                    if( s1a.Digital == s2a.Digital)
                    {
                        // otherwise compare based on signalnumber
                        qualelia.SignalId _local_s1_id;
                        qualelia.SignalId _local_s2_id;

                        _local_s1_id = s1a.Id;
                        _local_s2_id = s2a.Id;

                        // Difference of the signal numbers: SignalNr 7 against 3 gives 4, so s1
                        // sorts after s2.
                        return (int) (_local_s1_id.SignalNr - _local_s2_id.SignalNr);
                    }
                    else
                    {
                        _local_result = 1;

                        // When the digital kinds differ the result is 1, or -1 when s1 is the
                        // non-digital one, so non-digital signals sort first.
                        if( !s1a.Digital)
                            _local_result = -_local_result;

                        return _local_result;
                    }
                }

                s1p = s1.GetDescriptor();
                s2p = s2.GetDescriptor();

                // Each descriptor field is compared by subtraction and the first nonzero
                // difference decides; board 2 against board 1 returns 1 without looking at the
                // slot.
                _local_result = s1p.GetBoard() - s2p.GetBoard();
                if( _local_result != 0)
                    return _local_result;

                _local_result = s1p.GetSlot() - s2p.GetSlot();
                if( _local_result != 0)
                    return _local_result;

                _local_result = s1p.GetStation() - s2p.GetStation();
                if( _local_result != 0)
                    return _local_result;

                _local_result = s1p.GetModule() - s2p.GetModule();
                if( _local_result != 0)
                    return _local_result;

                // When board, slot, station and module are all equal, the same digital-kind and
                // signal-number rules apply as for signals without a descriptor.
                if( s1a.Digital == s2a.Digital )
                {
                    qualelia.SignalId _local_s1_id;
                    qualelia.SignalId _local_s2_id;

                    _local_s1_id = s1a.Id;
                    _local_s2_id = s2a.Id;

                    return (int) (_local_s1_id.SignalNr - _local_s2_id.SignalNr);
                }
                else
                {
                    _local_result = 1;

                    if( !s1a.Digital )
                        _local_result = -_local_result;

                    return _local_result;
                }
            }
            else
            {
                // Reached when only one side has a descriptor: the result is 1, negated to -1 if
                // s1 is the one without, so signals without a descriptor sort first.
                _local_result = 1;

                if( !s1a.HasDescriptor() )
                    _local_result = -_local_result;
            }

            return _local_result;
    }
}
