-- Initial data the web app's jobs need: one client application, the administration role and
-- one user holding it (user "admin", password "Admin#2026"; client "AppPagos", secret "SecretoPagos"), and
-- the collection roles with one user holding them all (user "recaudos", password "Recaudos#2026"), and a user for
-- the authorization-code flow (user "codigo", password "Codigo#2026"; api/Account/Auth reads the password through
-- EncryptSymetricManager, so its PasswordHash is that ciphertext, not a PBKDF2 hash).
INSERT IGNORE INTO Clients (Id, Name, Secret, ApplicationType, Active, AllowedOrigin, AllowFlowCode, AllowFlowPassword,
  RefreshTokenLifeTime, AccessTokeLifeTime, AuthCodeLifeTime, AllowRefreshToken, uriExternal, requiereStateCode)
VALUES ('AppPagos', 'Pagos', 'SecretoPagos', 1, 1, '*', 1, 1, 7200, 3600, 60, 1, 'http://127.0.0.1:18080/', 0);
INSERT IGNORE INTO AspNetRoles (Id, Name) VALUES ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7a01', 'rol-adminPayment');
INSERT IGNORE INTO AspNetUsers (Id, UserName, PasswordHash, SecurityStamp)
VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9a10', 'admin', 'ADWBkJwGmxHq9qWTSNvQ1pggz5xKJDhieUCS9toCdKdYd3PszR0IJva4pHbvsjV1jw==', '5e0c2f8a-2a55-4d1b-9b7e-6f0a7c1d2e33');
INSERT IGNORE INTO AspNetUserRoles (UserId, RoleId) VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9a10', '7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7a01');
INSERT IGNORE INTO UserClients (UserId, ClientId, RefreshTokenLifeTime) VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9a10', 'AppPagos', 7200);
INSERT IGNORE INTO AspNetRoles (Id, Name) VALUES ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b00', 'rol-recaudos'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b01', 'rol-recaudos-pse'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b02', 'rol-pse-ach'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b03', 'rol-pse-kushki'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b04', 'rol-recaudos-tc'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b05', 'rol-tc-pago'), ('7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7b06', 'rol-tc-kushki');
INSERT IGNORE INTO AspNetUsers (Id, UserName, PasswordHash, SecurityStamp)
VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9b20', 'recaudos', 'AGnKbfXTrzXe8kSKB7BBuP/JREegV3lUCTFf2VvKytoo9nvRk8W6euwaAF6zbKUi1w==', '6e1d3f9b-3b66-4e2c-8c8f-7a1b8d2e3f44');
INSERT IGNORE INTO AspNetUserRoles (UserId, RoleId) SELECT '0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9b20', Id FROM AspNetRoles WHERE Name LIKE 'rol-recaudos%' OR Name LIKE 'rol-pse-%' OR Name LIKE 'rol-tc-%';
INSERT IGNORE INTO UserClients (UserId, ClientId, RefreshTokenLifeTime) VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9b20', 'AppPagos', 7200);
INSERT IGNORE INTO AspNetUsers (Id, UserName, PasswordHash, SecurityStamp)
VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9c30', 'codigo', 'rOmcQACJ6hOA12Y+JmGZpA==', '7f2e4a0c-4c77-4f3d-9d9a-8b2c9e3f4a55');
INSERT IGNORE INTO AspNetUserRoles (UserId, RoleId) VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9c30', '7d2b0b1e-6c1a-4f7e-9d35-3c1f1a6b7a01');
INSERT IGNORE INTO UserClients (UserId, ClientId, RefreshTokenLifeTime) VALUES ('0b6f6a43-5f2e-4f0c-8f57-2d4b1c3e9c30', 'AppPagos', 7200);
