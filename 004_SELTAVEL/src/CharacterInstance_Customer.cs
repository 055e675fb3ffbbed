/*
 * Base for customer characters; it stores the CustomerData handed to it so that subclasses can
 * read it when they spawn, talk or walk.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public abstract class CharacterInstance_Customer : CharacterInstance_Human {
    #region Fields
    protected CustomerData customer;
    #endregion

    #region ICustomer
    public virtual void Do_SetCustomerData(CustomerData customer) {
      this.customer = customer;
    }
    public CustomerData Get_CustomerData() {
      return customer;
    }
    #endregion
  }
}
